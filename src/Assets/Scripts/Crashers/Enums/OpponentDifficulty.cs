/*
 * Opponent difficulty levels, declared from Easy, zero, up to VeryHard.
 */
namespace Crashers
{
	public enum OpponentDifficulty
	{
		Easy,
		Normal,
		Hard,
		VeryHard
	}
}
