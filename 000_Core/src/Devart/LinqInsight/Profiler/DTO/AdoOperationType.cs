namespace Devart.LinqInsight.Profiler.DTO
{
	public enum AdoOperationType
	{
		ConnectionOpen,
		ConnectionClose,
		TransactionBegin,
		TransactionCommit,
		TransactionRollback,
		CommandExecute
	}
}
