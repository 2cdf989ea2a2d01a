/*
 * Holds state machine definitions keyed by name, each with a string map of states and a list of
 * transitions.
 */
namespace Crashers {
	using System.Collections.Generic;

	public sealed class GameStateHierarchyData
	{
		public sealed class StateMachineDefinition
		{
			public Dictionary<string, string> States;
			public List<Dictionary<string, string>> Transitions;
		}

		public Dictionary<string, StateMachineDefinition> StateMachines;
	}
}
