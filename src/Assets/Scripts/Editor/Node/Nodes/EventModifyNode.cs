using System.Reflection;

using Happy.GraphEditor;

using UnityEngine;

namespace Raltebex.Graph
{
	/// <summary>
	/// Function call that represents one or more events.
	/// </summary>
	public abstract class EventModifyNode : FractionNode
	{
		[SerializeField] private Happy.EventReference _eventRef;
		[SerializeField] private FractionPin	_eventSourceInput;
		[SerializeField] private FractionPin	_delegateInput;

		protected EventModifyNode()
		{
		}

		/// <summary>
		/// Access to the EventInfo object referring to the event represented by this node.
		/// </summary>
		public EventInfo Event
		{
			get { return _eventRef.Event; }
		}

		/// <summary>
		/// The input pin that connects to the original event.
		/// </summary>
		public FractionPin EventSourcePin
		{
			get { return _eventSourceInput; }
			protected set { _eventSourceInput = value; }
		}

		/// <summary>
		/// The input pin where the event function comes in.
		/// </summary>
		public FractionPin DelegateInput
		{
			get { return _delegateInput; }
			protected set { _delegateInput = value; }
		}

		/// <summary>
		/// Provides event-specific setup and configuration.
		/// 
		/// Initializes the output pins based on the event signature of
		/// the represented event.
		/// </summary>
		/// <param name="data">Info about the node.</param>
		public override void SetupNode(NodeInfo data)
		{
			// Runs first so the display name and description are set before the event is stored.
			base.SetupNode(data);
			// data must be an EventModifyNodeInfo. Any other type leaves info null, and the next
			// line then throws.
			EventModifyNodeInfo info = data as EventModifyNodeInfo;

			_eventRef = info.Event;
		}

		public override void InitializePins()
		{
			CreateDefaultSignalPins();

			// SetupNode must have run, because Event reads _eventRef. A static event has no
			// instance, so Target is created only for instance events and EventSourcePin otherwise
			// stays unassigned.
			if(!Event.GetAddMethod().IsStatic)
			{
				EventSourcePin = AddDataPin(GraphPinDirection.Input, "Target", null, Event.DeclaringType);
			}

			// The pin's data type is the event's handler delegate type.
			DelegateInput = AddDataPin(GraphPinDirection.Input, "Delegate", null, Event.EventHandlerType);
		}
	}
}
