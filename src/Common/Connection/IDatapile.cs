/*
 * Declares a datapile that hands out a transaction object through transaction().
 */
namespace Common.Connection {

    public interface IDatapile
    {

        IDatapileTransaction transaction();

    }
}
