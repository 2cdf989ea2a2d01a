/// <summary>
/// Counters for swerves made and gas pedal presses.
/// </summary>
public class DailyQuestProgressStorage {
  public int SwervesAmount;
  public int GasPedalPressed;
}
