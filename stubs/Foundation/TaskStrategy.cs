// Replacement for Foundation (the studio's fork of the Foundation task library): how a Task runs its work.
namespace Foundation
{
	public enum TaskStrategy
	{
		// the action runs at once, on the calling (main) thread
		MainThread,
		// the routine runs as a coroutine on the TaskManager
		Coroutine
	}
}
