/*
 * Declares a parameterless callback that answers a yes-or-no question.
 */
namespace Devart.SytaTor.Connectivity
{
	internal delegate bool ConditionCallback();
}
