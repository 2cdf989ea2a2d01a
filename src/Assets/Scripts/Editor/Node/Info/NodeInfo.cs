using System;

namespace Raltebex
{
	/// <summary>
	/// Information about a node type as it appears in the library.
	/// </summary>
	public class NodeInfo
	{
		/// <summary>
		/// These are protected so subclass constructors can overwrite what the base constructor
		/// stored, as VariableNodeInfo does with _type.
		/// </summary>
		protected Type _type;
		protected string _displayName;
		protected string _description;
		protected string[] _keyWords;
		protected string _category;
		protected bool _hideInLibrary;

		/// <summary>
		/// Constructor for NodeInfo.
		/// </summary>
		/// <param name="type">The node type.</param>
		/// <param name="displayName">The name that appears in the library.</param>
		/// <param name="description">What appears in the tooltip in the library.</param>
		/// <param name="keywords">Keywords to be matched by the search bar in the library.</param>
		/// <param name="category">What category the item should appear in in the library.</param>
		/// <param name="hideInLibrary">Should the item be hidden in the library.</param>
		public NodeInfo(Type type, string displayName, string description, string[] keywords, string category, bool hideInLibrary)
		{
			_type = type;
			_displayName = displayName;
			_description = description;
			_keyWords = keywords;
			_category = category;
			_hideInLibrary = hideInLibrary;
		}

		/// <summary>
		/// The represented node type.
		/// </summary>
		public Type Type
		{
			get { return _type; }
		}

		/// <summary>
		/// The display name; if none was given, the type name without a trailing "Node".
		/// </summary>
		public virtual string DisplayName
		{
			get
			{
				// Strips one trailing "Node", case-sensitively. For example, "BranchNode" gives
				// "Branch", "Node" gives "", and "Gate" stays "Gate". _type must be non-null when
				// no display name was given.
				return _displayName ?? (!_type.Name.EndsWith("Node") ? _type.Name : _type.Name.Remove(_type.Name.Length - 4));
			}
		}

		public virtual string Description
		{
			// This is never null, so callers need no null check.
			get { return _description ?? string.Empty; }
		}

		public virtual string[] KeyWords
		{
			// Without keywords, each call returns a new empty array. Stored keywords are returned
			// as the same array.
			get { return _keyWords ?? new string[0]; }
		}

		public virtual string Category
		{
			get { return _category ?? string.Empty; }
		}

		public virtual bool HideInLibrary
		{
			get { return _hideInLibrary; }
		}
	}
}
