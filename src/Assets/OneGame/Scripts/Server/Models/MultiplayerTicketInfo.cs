namespace Crashers {
  // The player's arena tickets: how many, when the next one is gained (unix time, -1: none pending) and when the amount was last set.
  public class MultiplayerTicketInfo {
    public int Amount;
    public long NewTicketGainDate;
    public long LastTimeTicketSet;

    public MultiplayerTicketInfo() {
    }

    public MultiplayerTicketInfo(int amount, long newTicketGainDate, long lastTimeTicketSet) {
      Amount = amount;
      NewTicketGainDate = newTicketGainDate;
      LastTimeTicketSet = lastTimeTicketSet;
    }
  }
}
