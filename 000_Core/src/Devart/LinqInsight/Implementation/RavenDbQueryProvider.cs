namespace Devart.LinqInsight.Implementation
{
	public sealed class RavenDbQueryProvider : QueryProvider
	{
		public RavenDbQueryProvider(string name, string type, string fullType)
			: base(KnownQueryProviders.RavenDB, name, type, fullType, true, false)
		{
		}
	}
}
