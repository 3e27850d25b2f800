namespace Devart.LinqInsight.Profiler.DTO
{
	public enum KnownOrms
	{
		LinqConnect,
		LinqToSql,
		EntityFramework,
		NHibernate
	}
}
