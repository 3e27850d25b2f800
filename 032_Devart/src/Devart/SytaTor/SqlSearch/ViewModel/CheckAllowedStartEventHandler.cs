
/*
 * Delegate type for handlers that return whether a sender may proceed.
 */
namespace Devart.SytaTor.SqlSearch.ViewModel
{
	public delegate bool CheckAllowedStartEventHandler(object sender);
}
