/// <summary>
/// Requires each implementer to expose one read-only boolean, isSingletonObject.
/// </summary>
internal interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }
}
