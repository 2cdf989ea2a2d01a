using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Dev test: has the server upgrade a save game of an old version to the target version.
	/// </summary>
	public class TestOldSaveGamesMsg : HappyMessageBase
	{
		public int StartingSaveGame;
		public int TargetSaveGame;

		public TestOldSaveGamesMsg(object sender, int startingSaveGame, int targetSaveGame) : base(sender)
		{
			StartingSaveGame = startingSaveGame;
			TargetSaveGame = targetSaveGame;
		}

		public class Success : HappyMessageBase
		{
			public Success(object sender) : base(sender)
			{
			}
		}

		public class Failure : HappyMessageBase
		{
			public TestOldSaveGamesMsg Request;

			public Failure(object sender, TestOldSaveGamesMsg request) : base(sender)
			{
				Request = request;
			}
		}
	}
}
