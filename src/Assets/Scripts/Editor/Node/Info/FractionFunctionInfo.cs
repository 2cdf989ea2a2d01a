using System;
using System.Reflection;

using Raltebex.Graph;

using Happy;
using Happy.GraphEditor;

using UnityEngine;

namespace Raltebex
{
	/// <summary>
	/// Information about a function extracted from a class within
	/// an assembly.
	/// </summary>
	public class FractionFunctionInfo : NodeInfo
	{
		private MethodReference	_methodRef;
		private bool	_isGetter;

		/// <summary>
		/// Constructor for FunctionInfo.
		/// </summary>
		/// <param name="method">The MethodInfo object representing the function.</param>
		/// <param name="isGetter">Whether or not the result should be directly computed.</param>
		/// <param name="displayName">The friendly name of the function. If null, the actual name of the function is used.</param>
		/// <param name="description">A description of the function.</param>
		/// <param name="keywords">Keywords that can be searched for to find this function.</param>
		/// <param name="category">The function's category in the search list. If null, determined automatically from namespace.</param>
		/// <param name="hideInLibrary">Whether or not to hide the function from the search library.</param>
		public FractionFunctionInfo(MethodInfo method, bool isGetter, string displayName, string description, string[] keywords, string category, bool hideInLibrary)
			: base(typeof(FunctionCallNode), displayName, description, keywords, category, hideInLibrary)
		{
			_methodRef = method;
			_isGetter = isGetter;

			// method must not be null. A method with no declaring type would also throw on the
			// next line.
			Type declaringType = method.DeclaringType;

			// The default is the namespace path plus the type name. For example,
			// UnityEngine.Physics gives "UnityEngine/Physics". A type in the global namespace
			// gives "/Physics", because null concatenates as empty.
			_category = category == null ? LibraryHelper.GetCategoryForNamespace(declaringType.Namespace) + "/" + declaringType.Name : category;
			// This replaces what the base constructor stored, so _displayName is never null. The
			// NodeInfo fallback to "FunctionCall" therefore never applies.
			_displayName = displayName == null ? method.Name : displayName;
		}

		/// <summary>
		/// Accessor for .NET function info.
		/// </summary>
		/// <value>The MethodInfo object representing the function.</value>
		public MethodReference Method
		{
			get { return _methodRef; }
		}

		/// <summary>
		/// Whether or not the function can be directly output.
		/// </summary>
		/// <value>True if the function can be directly output (ex: getters).</value>
		public bool IsGetter
		{
			get { return _isGetter; }
		}
	}

	/// <summary>
	/// Information about a type extracted from an assembly.
	/// </summary>
	public class FractionTypeInfo : NodeInfo
	{
		/// <summary>
		/// Constructor for type info.
		/// </summary>
		/// <param name="type">The represented type.</param>
		/// <param name="displayName">The name that appears in the library.</param>
		/// <param name="description">What appears in the tooltip in the library.</param>
		/// <param name="keywords">Keywords to be matched by the search bar in the library.</param>
		/// <param name="category">What category the item should appear in in the library.</param>
		/// <param name="hideInLibrary">Should the item be hidden in the library (if searchable in keywords).</param>
		/// <param name="registeredExplicitly">Indicates if the type exists in the type registry.</param>
		public FractionTypeInfo(Type type, string displayName, string description, string[] keywords, string category, bool hideInLibrary, bool registeredExplicitly)
			: base(type, displayName, description, keywords, category, hideInLibrary)
		{
			this.RegisteredExplicitly = registeredExplicitly;

			// Unlike function and event info, no type name is appended. For example,
			// UnityEngine.Rigidbody gives "UnityEngine". A type with no namespace leaves this
			// null, and Category then reports it as empty.
			_category = category == null ? LibraryHelper.GetCategoryForNamespace(type.Namespace) : category;
		}

		/// <summary>
		/// Indicates whether or not this type exists as a node type in user code.
		/// </summary>
		public bool RegisteredExplicitly { get; private set; }
	}

	/// <summary>
	/// Information about an event-based type.
	/// </summary>
	public class FractionEventInfo : NodeInfo
	{
		private EventReference _eventRef;

		/// <summary>
		/// Constructor for event info.
		/// </summary>
		public FractionEventInfo(Type nodeType, EventInfo evt, string displayName, string description, string[] keywords, string category, bool hideInLibrary)
			: base(nodeType, displayName, description, keywords, category, hideInLibrary)
		{
			_eventRef = evt;

			// evt must not be null, and its declaring type must exist.
			Type declaringType = evt.DeclaringType;

			// "Events/" is always prefixed, even to an explicit category. For example, category
			// "Input" becomes "Events/Input", and an event on UnityEngine.Application defaults to
			// "Events/UnityEngine/Application".
			_category = "Events/" + (category == null ? LibraryHelper.GetCategoryForNamespace(declaringType.Namespace) + "/" + declaringType.Name : category);
			// The event name is used when no display name is given, so the base fallback to the
			// node type name never applies.
			_displayName = displayName == null ? evt.Name : displayName;
		}

		/// <summary>
		/// The represented event.
		/// </summary>
		public EventReference Event
		{
			get { return _eventRef; }
		}
	}

	/// <summary>
	/// Formatting helpers for library entries.
	/// </summary>
	public static class LibraryHelper
	{
		/// <summary>
		/// Create a colored 'type' type for use in headers.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string GetFormattedTypeName(Type type)
		{
			// Uses rich-text color tags. Name is unqualified, so a generic type shows as List`1.
			return "<color=yellow>" + type.Name + "</color>";
		}

		/// <summary>
		/// Create a colored 'method' type for use in headers.
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public static string GetFormattedMethodName(MethodInfo method)
		{
			return "<color=orange>" + method.Name + "</color>";
		}

		/// <summary>
		/// Create a colored 'event' type for use in headers.
		/// </summary>
		/// <param name="evt"></param>
		/// <returns></returns>
		public static string GetFormattedEventName(EventInfo evt)
		{
			return "<color=blue>" + evt.Name + "</color>";
		}

		/// <summary>
		/// Get a properly formatted string that can be used
		/// as the library's "category".
		/// </summary>
		public static string GetCategoryForNamespace(string namespaceString)
		{
			// A type in the global namespace has a null Namespace. null passes through here rather
			// than becoming an empty string.
			if (namespaceString == null) return null;

			// Each namespace level becomes one library folder. For example, "UnityEngine.UI" gives
			// "UnityEngine/UI".
			return namespaceString.Replace('.', '/');
		}
	}
}
