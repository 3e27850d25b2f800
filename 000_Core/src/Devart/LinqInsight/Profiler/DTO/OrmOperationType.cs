namespace Devart.LinqInsight.Profiler.DTO
{
	public enum OrmOperationType
	{
		Query,
		Load,
		SubmitChanges,
		Insert,
		Update,
		Delete
	}
}
