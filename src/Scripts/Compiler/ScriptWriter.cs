/*
 * Appends ScriptExpression objects to one list given by its creator, usually a list owned by
 * ScriptCompilerContext. Each method returns the new expression so callers can patch it later or
 * use it as a jump target. Overloads that take a FractionPin resolve it through GetSymbolForPin
 * first. That call can log an error and return null, and the null symbol is stored as it is. Each
 * jump either points at a known expression or records an output signal pin with JumpTarget left
 * null.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using Raltebex.Graph;

namespace Raltebex
{
	public class ScriptWriter
	{
		/// <summary>
		/// Not a copy: every emit lands in the list the caller passed in.
		/// </summary>
		private List<ScriptExpression> Code;
		private ScriptCompilerContext Context;

		public ScriptWriter(List<ScriptExpression> code, ScriptCompilerContext context)
		{
			Code = code;
			Context = context;
		}

		#region Special Nodes

		/// <summary>
		/// A null pin means no assignment. Otherwise the pin must have been registered through
		/// RegisterDataOutputPin, or GetSymbolForPin logs an error and the target becomes null.
		/// </summary>
		public ScriptExpression EmitCall(MethodInfo method, List<ScriptSymbol> arguments, FractionPin assignTargetPin = null)
		{
			return EmitCall(method, arguments, assignTargetPin == null ? null : Context.GetSymbolForPin(assignTargetPin));
		}

		/// <summary>
		/// The arguments list is stored by reference, so later changes to it show up in the
		/// expression.
		/// </summary>
		public ScriptExpression EmitCall(MethodInfo method, List<ScriptSymbol> arguments, ScriptSymbol assignTarget = null)
		{
			var expr = new ScriptExpression(ExpressionType.CallMethod);
			expr.Method = method;
			expr.Arguments = arguments;
			expr.AssignmentTarget = assignTarget;
			Code.Add(expr);
			return expr;
		}

		/// <summary>
		/// Same operand layout as a CallMethod expression; only the ExpressionType differs.
		/// </summary>
		public ScriptExpression EmitStartCoroutine(MethodInfo method, List<ScriptSymbol> arguments, ScriptSymbol assignTarget = null)
		{
			var expr = new ScriptExpression(ExpressionType.StartCoroutine);
			expr.Method = method;
			expr.Arguments = arguments;
			expr.AssignmentTarget = assignTarget;
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitAssign(FractionPin valuePin, ScriptSymbol assignTarget)
		{
			return EmitAssign(Context.GetSymbolForPin(valuePin), assignTarget);
		}

		/// <summary>
		/// The value is stored as the only argument and the destination as AssignmentTarget.
		/// </summary>
		public ScriptExpression EmitAssign(ScriptSymbol value, ScriptSymbol assignTarget)
		{
			var expr = new ScriptExpression(ExpressionType.AssignValue);
			expr.Arguments = new List<ScriptSymbol>() { value };
			expr.AssignmentTarget = assignTarget;
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitYield(FractionPin yieldPin)
		{
			return EmitYield(Context.GetSymbolForPin(yieldPin));
		}

		/// <summary>
		/// The yield instruction is stored as Arguments[0] with no other operands.
		/// </summary>
		public ScriptExpression EmitYield(ScriptSymbol yieldInstruction)
		{
			var expr = new ScriptExpression(ExpressionType.Yield);
			expr.Arguments = new List<ScriptSymbol>() { yieldInstruction };
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitWaitForSeconds(FractionPin timePin)
		{
			return EmitWaitForSeconds(Context.GetSymbolForPin(timePin));
		}

		/// <summary>
		/// The time symbol is stored as Arguments[0].
		/// </summary>
		public ScriptExpression EmitWaitForSeconds(ScriptSymbol time)
		{
			var expr = new ScriptExpression(ExpressionType.WaitForSeconds);
			expr.Arguments = new List<ScriptSymbol>() { time };
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitAttachDelegate(EventInfo evt, FractionPin evtSourcePin, ScriptSymbol delegateValue)
		{
			return EmitAttachDelegate(evt, Context.GetSymbolForPin(evtSourcePin), delegateValue);
		}

		/// <summary>
		/// Arguments[0] is the event source and Arguments[1] the delegate; EmitRemoveDelegate uses
		/// the same layout.
		/// </summary>
		public ScriptExpression EmitAttachDelegate(EventInfo evt, ScriptSymbol evtSource, ScriptSymbol delegateValue)
		{
			var expr = new ScriptExpression(ExpressionType.AttachDelegate);
			expr.Event = evt;
			expr.Arguments = new List<ScriptSymbol>() { evtSource, delegateValue };
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitRemoveDelegate(EventInfo evt, FractionPin evtSourcePin, ScriptSymbol delegateValue)
		{
			return EmitRemoveDelegate(evt, Context.GetSymbolForPin(evtSourcePin), delegateValue);
		}

		public ScriptExpression EmitRemoveDelegate(EventInfo evt, ScriptSymbol evtSource, ScriptSymbol delegateValue)
		{
			var expr = new ScriptExpression(ExpressionType.RemoveDelegate);
			expr.Event = evt;
			expr.Arguments = new List<ScriptSymbol>() { evtSource, delegateValue };
			Code.Add(expr);
			return expr;
		}

		#endregion

		#region Control Flow

		/// <summary>
		/// Points at an expression already emitted or created; OutPin stays null.
		/// </summary>
		public ScriptExpression EmitUnconditionalJump(ScriptExpression jumpTarget)
		{
			var expr = new ScriptExpression(ExpressionType.Jump);
			expr.JumpTarget = jumpTarget;
			Code.Add(expr);
			return expr;
		}

		/// <summary>
		/// Records only the output signal pin; JumpTarget stays null.
		/// </summary>
		public ScriptExpression EmitUnconditionalJump(FractionPin outputSignalPin)
		{
			var expr = new ScriptExpression(ExpressionType.Jump);
			expr.OutPin = outputSignalPin;
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitJumpIfTrue(FractionPin outputSignalPin, FractionPin conditionPin)
		{
			return EmitJumpIfTrue(outputSignalPin, Context.GetSymbolForPin(conditionPin));
		}

		/// <summary>
		/// The condition is stored as Arguments[0]; the JumpIfFalse overloads use the same layout.
		/// </summary>
		public ScriptExpression EmitJumpIfTrue(FractionPin outputSignalPin, ScriptSymbol condition)
		{
			var expr = new ScriptExpression(ExpressionType.JumpIfTrue);
			expr.OutPin = outputSignalPin;
			expr.Arguments = new List<ScriptSymbol>() { condition };
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitJumpIfTrue(ScriptExpression jumpTarget, ScriptSymbol condition)
		{
			var expr = new ScriptExpression(ExpressionType.JumpIfTrue);
			expr.JumpTarget = jumpTarget;
			expr.Arguments = new List<ScriptSymbol>() { condition };
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitJumpIfFalse(FractionPin outputSignalPin, FractionPin conditionPin)
		{
			return EmitJumpIfFalse(outputSignalPin, Context.GetSymbolForPin(conditionPin));
		}

		public ScriptExpression EmitJumpIfFalse(FractionPin outputSignalPin, ScriptSymbol condition)
		{
			var expr = new ScriptExpression(ExpressionType.JumpIfFalse);
			expr.OutPin = outputSignalPin;
			expr.Arguments = new List<ScriptSymbol>() { condition };
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitJumpIfFalse(ScriptExpression jumpTarget, ScriptSymbol condition)
		{
			var expr = new ScriptExpression(ExpressionType.JumpIfFalse);
			expr.JumpTarget = jumpTarget;
			expr.Arguments = new List<ScriptSymbol>() { condition };
			Code.Add(expr);
			return expr;
		}

		/// <summary>
		/// Records only the output signal pin whose subtree is pushed.
		/// </summary>
		public ScriptExpression EmitPushSubtree(FractionPin outputSignalPin)
		{
			var expr = new ScriptExpression(ExpressionType.PushSubtree);
			expr.OutPin = outputSignalPin;
			Code.Add(expr);
			return expr;
		}

		/// <summary>
		/// Carries no operands, as does EmitReturn below.
		/// </summary>
		public ScriptExpression EmitEndSubtree()
		{
			var expr = new ScriptExpression(ExpressionType.EndSubtree);
			Code.Add(expr);
			return expr;
		}

		public ScriptExpression EmitReturn()
		{
			var expr = new ScriptExpression(ExpressionType.Return);
			Code.Add(expr);
			return expr;
		}

		#endregion
	}
}
