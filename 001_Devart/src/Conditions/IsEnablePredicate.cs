/*
 * Declares a parameterless callback that answers a true-or-false condition check.
 */
using Devart.Shell;

namespace Conditions
{
	internal delegate bool ConditionCheck();
}
