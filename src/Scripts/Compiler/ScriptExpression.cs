/*
 * One instruction of the intermediate code: an ExpressionType plus the operands that type uses.
 * These can be a method, an event, argument symbols or an assignment target. A jump is given
 * either as a target expression or as an output signal pin.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;
using Raltebex.Graph;

namespace Raltebex
{
	public class ScriptExpression
	{
		public ExpressionType Type;
		public MethodInfo Method;
		public EventInfo Event;
		public List<ScriptSymbol> Arguments;
		public ScriptSymbol AssignmentTarget;
		public ScriptExpression JumpTarget;
		public FractionPin OutPin;

		public ScriptExpression(ExpressionType type)
		{
			Type = type;
		}

		/// <summary>
		/// The Arguments list is duplicated, but the symbols, JumpTarget and the other fields are
		/// shared references; CopyCode relinks JumpTarget afterwards.
		/// </summary>
		public ScriptExpression(ScriptExpression other)
		{
			Type = other.Type;
			Method = other.Method;
			Event = other.Event;
			if (other.Arguments != null)
			{
				Arguments = new List<ScriptSymbol>(other.Arguments);
			}
			AssignmentTarget = other.AssignmentTarget;
			JumpTarget = other.JumpTarget;
			OutPin = other.OutPin;
		}

		public bool IsJump
		{
			get
			{
				switch (Type)
				{
					case ExpressionType.Jump:
					case ExpressionType.JumpIfTrue:
					case ExpressionType.JumpIfFalse:
						return true;
					default:
						return false;
				}
			}
		}
	}
}
