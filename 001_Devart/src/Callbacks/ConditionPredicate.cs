/*
 * Defines a parameterless callback that returns a yes-or-no condition result when invoked.
 */
namespace Callbacks
{
    internal delegate bool ConditionPredicate();
}
