/*
 * Declares a parameterless callback type that returns a bool.
 */
namespace Devart.SytaTor.Provider
{
    internal delegate bool ConditionCallback();
}
