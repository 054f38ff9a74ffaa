/*
 * Declares a void callback type with no arguments, for crosspromo shows.
 */
namespace QuaroVio.Crosspromo {

    public delegate void CrosspromoShowCallback();

}
