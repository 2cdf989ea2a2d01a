namespace Raltebex.Graph
{
    /// <summary>
    /// What a pin of a graph node carries: the execution signal, a data value, or a function.
    /// </summary>
    public enum FractionPinType
    {
        Signal,
        Data,
        Function
    }
}
