/*
 * The same three operations as Common.Connection.DatapileOperation, declared in the QuaroVio
 * namespace.
 */
namespace QuaroVio {

    public enum DatapileOperation
    {
        INSERT, LOOKUP, ENSURE
    }

}
