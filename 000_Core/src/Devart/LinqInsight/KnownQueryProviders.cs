namespace Devart.LinqInsight
{
	public enum KnownQueryProviders
	{
		LinqToSql,
		LinqConnect,
		EntityFramework,
		NHibernate,
		LinqToXML,
		RavenDB
	}
}
