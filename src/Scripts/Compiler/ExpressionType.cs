namespace Raltebex
{
	/// <summary>
	/// The instruction a ScriptExpression stands for in a compiled script function.
	/// </summary>
	public enum ExpressionType
	{
		AssignValue,
		CallMethod,
		StartCoroutine,
		WaitForSeconds,
		Yield,
		Return,
		Jump,
		JumpIfTrue,
		JumpIfFalse,
		PushSubtree,
		EndSubtree,
		AttachDelegate,
		RemoveDelegate
	}
}
