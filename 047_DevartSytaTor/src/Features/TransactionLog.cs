/*
 * Holds the transaction log feature module's name, TransactionLogFeaturesModule.
 */
namespace Devart.SytaTor.Features
{
	public static class TransactionLog
	{
		public const string Module = "TransactionLogFeaturesModule";
	}
}
