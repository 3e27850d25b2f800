/*
 * Declares a parameterless callback returning a bool, for checking editor state.
 */
namespace EditorCallbacks
{
	internal delegate bool EditorStateCheck();
}
