/*
 * Declares an ActionParameters subtype with no members of its own.
 */
namespace Tasks.Empty
{
	internal class EmptyTask : ActionParameters
	{
	}
}
