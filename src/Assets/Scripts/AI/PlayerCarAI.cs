/*
 * Implements ICarAI with empty members, so the player's car gets no AI-driven behaviour.
 */
namespace Crashers
{
	internal class PlayerCarAI : ICarAI
	{
		public PlayerCarAI ()
		{
		
		}

		#region ICarAI implementation

		public void UpdateAI ()
		{
		}

		public void SetupAI ()
		{
		}

		public void StopAI ()
		{
		}

		#endregion
		
	}
}
