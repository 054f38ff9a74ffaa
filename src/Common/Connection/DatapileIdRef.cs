namespace Common.Connection {

    /// <summary>
    /// Reference to a datapile row, as a transaction returns it.
    /// </summary>
    public class DatapileIdRef
    {
    }

}
