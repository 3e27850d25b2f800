/*
 * Declares a parameterless callback that reports a yes-or-no result as a bool.
 */
namespace ConditionChecks
{
    internal delegate bool ConditionCheck();
}
