/*
 * Declares a void callback type with no arguments, for crosspromo clicks.
 */
namespace QuaroVio.Crosspromo {

    public delegate void CrosspromoClickCallback();

}
