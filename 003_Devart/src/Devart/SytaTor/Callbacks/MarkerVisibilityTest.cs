/*
 * Declares a parameterless callback that reports whether a marker is visible.
 */
namespace Devart.SytaTor.Callbacks
{
    internal delegate bool MarkerVisibilityTest();
}
