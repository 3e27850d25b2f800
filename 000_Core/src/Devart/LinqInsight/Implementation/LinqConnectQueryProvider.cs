namespace Devart.LinqInsight.Implementation
{
	public sealed class LinqConnectQueryProvider : QueryProvider
	{
		public LinqConnectQueryProvider(string name, string type, string fullType, bool hasDefaultCtor, bool hasStringCtor)
			: base(KnownQueryProviders.LinqConnect, name, type, fullType, hasDefaultCtor, hasStringCtor)
		{
		}
	}
}
