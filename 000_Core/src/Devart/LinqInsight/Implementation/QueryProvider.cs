using System;
using System.Collections.Generic;

namespace Devart.LinqInsight.Implementation
{
	/// <summary>
	/// A data context that a query starts from, found by the base type of its variable.
	/// </summary>
	public abstract class QueryProvider : IQueryProviderInfo
	{
		private static readonly Dictionary<string, KnownQueryProviders> knownBaseTypes = new Dictionary<string, KnownQueryProviders>
		{
			{ "System.Data.Linq.DataContext", KnownQueryProviders.LinqToSql },
			{ "Devart.Data.Linq.DataContext", KnownQueryProviders.LinqConnect },
			{ "System.Data.Entity.DbContext", KnownQueryProviders.EntityFramework },
			{ "System.Data.Objects.ObjectContext", KnownQueryProviders.EntityFramework },
			{ "System.Data.Objects.ObjectQuery", KnownQueryProviders.EntityFramework },
			{ "System.Data.Entity.Core.Objects.ObjectContext", KnownQueryProviders.EntityFramework },
			{ "NHibernate.ISession", KnownQueryProviders.NHibernate },
			{ "NHibernate.Impl.SessionImpl", KnownQueryProviders.NHibernate },
			{ "System.Xml.Linq.XContainer", KnownQueryProviders.LinqToXML },
			{ "Raven.Client.IDocumentSession", KnownQueryProviders.RavenDB },
			{ "Raven.Client.Document.DocumentSession", KnownQueryProviders.RavenDB },
		};

		protected QueryProvider(KnownQueryProviders kind, string name, string type, string fullType, bool hasDefaultCtor, bool hasStringCtor)
		{
			Kind = kind;
			Name = name;
			TypeName = type;
			FullTypeName = fullType;
			HasDefaultConstructor = hasDefaultCtor;
			HasStringConstructor = hasStringCtor;
		}

		public KnownQueryProviders Kind { get; private set; }
		public string Name { get; private set; }
		public string TypeName { get; private set; }
		public string FullTypeName { get; private set; }
		public bool HasDefaultConstructor { get; private set; }
		public bool HasStringConstructor { get; private set; }
		public string PossibleConnectionString { get; set; }

		/// <summary>
		/// True when the full name (without generic arguments) is a base type of a known context.
		/// </summary>
		public static bool TryGetKind(string fullName, ref KnownQueryProviders kind)
		{
			KnownQueryProviders found;
			if (fullName == null || !knownBaseTypes.TryGetValue(fullName, out found))
				return false;
			kind = found;
			return true;
		}

		public virtual string GetCreationCode(string connectionString)
		{
			if (!String.IsNullOrEmpty(connectionString) && HasStringConstructor)
				return String.Format("var {0} = new {1}({2});", Name, TypeName, Literal(connectionString));
			return String.Format("var {0} = new {1}();", Name, TypeName);
		}

		protected static string Literal(string value)
		{
			return "@\"" + value.Replace("\"", "\"\"") + "\"";
		}
	}
}
