using Happy.Messages;
using GameSparks.Core;

namespace Crashers
{
	/// <summary>
	/// Selects the next race (SelectRaceCommand); a multiplayer race names the opponent.
	/// CarId and WeightClass are the car to race with.
	/// </summary>
	public class SelectRaceMsg : HappyMessageBase
	{
		public string LocationId;
		public string ZoneId;
		public string RaceId;
		public int MPOpponentIndex;
		public OpponentData OpponentData;
		public string CarId;
		public WeightClass WeightClass;

		public SelectRaceMsg(object sender, string locationId, string zoneId, string raceId, int mpOpponentIndex = -1, OpponentData opponentData = null) : base(sender)
		{
			LocationId = locationId;
			ZoneId = zoneId;
			RaceId = raceId;
			MPOpponentIndex = mpOpponentIndex;
			OpponentData = opponentData;
		}

		public class Success : HappyMessageBase
		{
			public GSData grinderGSData;

			public Success(object sender, GSData grinderGSData) : base(sender)
			{
				this.grinderGSData = grinderGSData;
			}
		}

		public class Failure : HappyMessageBase
		{
			public Failure(object sender) : base(sender)
			{
			}
		}
	}
}
