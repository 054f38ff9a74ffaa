/*
 * Declares a void callback type that takes no arguments.
 */
namespace Common.Waterfall {

    public delegate void OnShowAdFailed();

}
