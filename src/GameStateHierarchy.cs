/*
 * Builds a tree of nested game state machines from hierarchy data, one node per state-id type, and
 * answers lookups over it. Children are found by resolving each state's class name and checking
 * whether its base class is GameStateWithNestedGSM<,>.
 */
namespace Crashers {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Game state hierarchy.
	/// </summary>
	public class GameStateHierarchy
	{
		public Type GSMEnumType { get; private set; }

		public string StateIdInParent { get; private set; }

		private List<GameStateHierarchy> Children = new List<GameStateHierarchy>();

		public GameStateHierarchy(Type type, string stateIdInParent, GameStateHierarchyData hierarchyData) {
			this.GSMEnumType = type;
			this.StateIdInParent = stateIdInParent;

			// Throws KeyNotFoundException when the data has no machine keyed by this type's full
			// name, including for nested types found below.
			GameStateHierarchyData.StateMachineDefinition gsmDef = hierarchyData.StateMachines[type.FullName];

			foreach (KeyValuePair<string, string> pair in gsmDef.States) {
				Type gameStateType = Type.GetType(pair.Value);
				if (gameStateType != null && gameStateType.BaseType.IsGenericType) {
					var genericDefType = gameStateType.BaseType.GetGenericTypeDefinition();
					if (genericDefType == typeof(GameStateWithNestedGSM<,>)) {
						// The second generic argument is the nested machine's state-id type;
						// recursion stops at states without a nested machine.
						var nestedStateIdType = gameStateType.BaseType.GetGenericArguments()[1];
						var child = new GameStateHierarchy(nestedStateIdType, pair.Key, hierarchyData);

						this.Children.Add(child);
					}
				}
			}
		}

		/// <summary>
		/// Returns nodes from the target up to this node, e.g. [target, parent, this]; the list is
		/// empty when the target is absent from this subtree.
		/// </summary>
		public List<GameStateHierarchy> GetPath(Type target) {
			List<GameStateHierarchy> path = new List<GameStateHierarchy>();

			if (this.GSMEnumType == target) {
				path.Add(this);
			}
			else {
				foreach (GameStateHierarchy child in this.Children) {
					List<GameStateHierarchy> pathFromThisChild = child.GetPath(target);

					if (pathFromThisChild != null && pathFromThisChild.Count > 0) {

						pathFromThisChild.Add(this);

						path.AddRange(pathFromThisChild);
					}
				}
			}

			return path;
		}

		/// <summary>
		/// Lists this type first, then each child's types depth-first.
		/// </summary>
		public List<Type> GetAllEnumTypes() {
			List<Type> enumTypes = new List<Type>();

			enumTypes.Add(this.GSMEnumType);

			this.Children.ForEach(child => {
				enumTypes.AddRange(child.GetAllEnumTypes());
			});

			return enumTypes;
		}

		public override string ToString() {
			return this.GSMEnumType.ToString();
		}
	}
}
