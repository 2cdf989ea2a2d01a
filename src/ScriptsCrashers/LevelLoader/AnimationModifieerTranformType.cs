namespace Crashers
{
	/// <summary>	An enum constant representing the animation modifier transform type option. </summary>
	public enum AnimationModifierTransformType
	{
		/// <summary>	An enum constant representing the position modifier option. </summary>
		Position_Modifier,
		/// <summary>	An enum constant representing the offset modifier option. </summary>
		Offset_Modifier,
		/// <summary>	An enum constant representing the rotation x modifier option. </summary>
		Rotation_Modifier_X,
		/// <summary>	An enum constant representing the rotation y modifier option. </summary>
		Rotation_Modifier_Y,
		/// <summary>	An enum constant representing the rotation z modifier option. </summary>
		Rotation_Modifier_Z
	}
}
