using Raltebex.Graph;

namespace Raltebex
{
	/// <summary>
	/// Information about a variable extracted from a class within an assembly.
	/// </summary>
	public class VariableNodeInfo : NodeInfo
	{
		public enum VariableNodeAction
		{
			Get,
			Set
		}

		private VariableInfo _variable;

		/// <summary>
		/// Constructor for VariableInfo.
		/// </summary>
		/// <param name="variable">The represented variable.</param>
		/// <param name="action">The variable node action to perform (ie, get or set).</param>
		public VariableNodeInfo(VariableInfo variable, VariableNodeAction action)
			: base(null, null, null, null, null, false)
		{
			_variable = variable;

			// Sets the node type and display name in place of the nulls passed to the base
			// constructor. For example, variable "health" gives "Get health" or "Set health".
			switch(action)
			{
				case VariableNodeInfo.VariableNodeAction.Get:
					_type = typeof(VariableGetterNode);
					_displayName = "Get " + variable.Name;
					break;
				case VariableNodeInfo.VariableNodeAction.Set:
					_type = typeof(VariableSetterNode);
					_displayName = "Set " + variable.Name;
					break;
				default:
					// Reached only for a value cast to VariableNodeAction that is neither Get nor
					// Set.
					throw new System.ArgumentException("Invalid VariableNodeAction");
			}

		}

		/// <summary>
		/// The represented variable.
		/// </summary>
		public VariableInfo Variable
		{
			get { return _variable; }
		}
	}
}
