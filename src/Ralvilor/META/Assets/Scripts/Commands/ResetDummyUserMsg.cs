using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Dev tool: resets the player's account on the server, to the given account and daily bonus if any
	/// (ResetDummyUserCommand). The session ends afterwards.
	/// </summary>
	public class ResetDummyUserMsg : HappyMessageBase
	{
		/// <summary>
		/// The daily bonus state to set; LastClaimDate is a date or "yesterday" / "lostStreak".
		/// </summary>
		public class DailyBonusOverride
		{
			public int Tier;
			public int Day;
			public string LastClaimDate;

			public DailyBonusOverride(int tier, int day, string lastClaimDate)
			{
				Tier = tier;
				Day = day;
				LastClaimDate = lastClaimDate;
			}
		}

		public UserAccount UserAccount;
		public DailyBonusOverride DailyBonus;

		public ResetDummyUserMsg(object sender, UserAccount userAccount = null, DailyBonusOverride dailyBonus = null) : base(sender)
		{
			UserAccount = userAccount;
			DailyBonus = dailyBonus;
		}

		public ResetDummyUserMsg(object sender, DailyBonusOverride dailyBonus) : this(sender, null, dailyBonus)
		{
		}

		public class Success : HappyMessageBase
		{
			public Success(object sender) : base(sender)
			{
			}
		}

		public class Failure : HappyMessageBase
		{
			public string Error;

			public Failure(object sender, string error) : base(sender)
			{
				Error = error;
			}
		}
	}
}
