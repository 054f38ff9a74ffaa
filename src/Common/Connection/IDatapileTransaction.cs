/*
 * Declares a datapile transaction. lookup, insert and ensure each take a schema, a table and a
 * string-keyed dictionary and return a DatapileIdRef. commit() is declared alongside them.
 */
using System.Collections.Generic;

namespace Common.Connection
{

    public interface IDatapileTransaction {

        DatapileIdRef lookup(string schema, string table, Dictionary<string, object> dictionary);

        DatapileIdRef insert(string schema, string table, Dictionary<string, object> dictionary);

        DatapileIdRef ensure(string schema, string table, Dictionary<string, object> dictionary);

        void commit();

    }

}
