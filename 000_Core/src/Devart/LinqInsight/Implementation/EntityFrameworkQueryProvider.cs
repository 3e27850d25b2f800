using System;

namespace Devart.LinqInsight.Implementation
{
	public sealed class EntityFrameworkQueryProvider : QueryProvider
	{
		public EntityFrameworkQueryProvider(string name, string type, string fullType, bool isObjectQuery, bool isEF6, bool hasDefaultCtor, bool hasStringCtor, string providerName)
			: base(KnownQueryProviders.EntityFramework, name, type, fullType, hasDefaultCtor, hasStringCtor)
		{
			IsObjectQuery = isObjectQuery;
			IsEF6 = isEF6;
			ProviderName = providerName;
		}

		/// <summary>
		/// The query's variable is an ObjectQuery of the first Entity Framework, not a context.
		/// </summary>
		public bool IsObjectQuery { get; private set; }
		public bool IsEF6 { get; private set; }
		public string ProviderName { get; private set; }
	}
}
