namespace Devart.LinqInsight.Implementation
{
	public sealed class LinqToSqlQueryProvider : QueryProvider
	{
		public LinqToSqlQueryProvider(string name, string type, string fullType, bool hasDefaultCtor, bool hasStringCtor)
			: base(KnownQueryProviders.LinqToSql, name, type, fullType, hasDefaultCtor, hasStringCtor)
		{
		}
	}
}
