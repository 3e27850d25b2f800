/*
 * Public enum of destination actions, valued 0 to 4 in declaration order.
 */
namespace Devart.SSIS.SqlShim
{
	public enum DestinationAction
	{
		Insert,
		Update,
		Delete,
		Upsert,
		HardDelete
	}
}
