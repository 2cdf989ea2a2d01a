/// <summary>
/// Race cheat modes; the active one sits in one static field.
/// </summary>
public class RaceCheatData {
  public enum CheatType {
    NONE,
    None = NONE,
    ENABLED,
    Perfect,
    Shift_Win,
    Lose
  }

  public static CheatType CurrentRaceCheat = CheatType.NONE;
}
