/*
 * Has the same shape as the Common.Connection transaction interface, declared again for QuaroVio.
 * lookup, insert and ensure each take a schema, a table and a dictionary and return a
 * DatapileIdRef; commit() is declared with them.
 */
using System.Collections.Generic;
using Common.Connection;
namespace QuaroVio
{

    public interface IDatapileTransaction {

        DatapileIdRef lookup(string schema, string table, Dictionary<string, object> dictionary);

        DatapileIdRef insert(string schema, string table, Dictionary<string, object> dictionary);

        DatapileIdRef ensure(string schema, string table, Dictionary<string, object> dictionary);

        void commit();

    }

}
