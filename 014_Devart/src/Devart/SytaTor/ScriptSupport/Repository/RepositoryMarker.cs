/*
 * Declares an empty internal class with no members.
 */
namespace Devart.SytaTor.ScriptSupport.Repository
{
	internal class RepositoryMarker
	{
	}
}
