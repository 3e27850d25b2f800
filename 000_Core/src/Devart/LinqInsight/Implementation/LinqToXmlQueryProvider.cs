namespace Devart.LinqInsight.Implementation
{
	public sealed class LinqToXmlQueryProvider : QueryProvider
	{
		public LinqToXmlQueryProvider(string name, string type, string fullType)
			: base(KnownQueryProviders.LinqToXML, name, type, fullType, true, false)
		{
		}
	}
}
