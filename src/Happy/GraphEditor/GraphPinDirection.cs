namespace Happy.GraphEditor
{
	/// <summary>
	/// Whether a pin of a graph node takes a value or signal in, or gives one out.
	/// </summary>
	public enum GraphPinDirection
	{
		Input,
		Output
	}
}
