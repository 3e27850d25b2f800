using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.LinqInsight.Implementation
{
	public sealed class NHibernateQueryProvider : QueryProvider
	{
		public NHibernateQueryProvider(string name, string type, string fullType, Dictionary<string, string> properties, string mappingAssembly)
			: base(KnownQueryProviders.NHibernate, name, type, fullType, false, false)
		{
			Properties = properties ?? new Dictionary<string, string>();
			MappingAssembly = mappingAssembly;
		}

		public Dictionary<string, string> Properties { get; private set; }
		public string MappingAssembly { get; private set; }

		/// <summary>
		/// A session opened from a configuration that holds the properties read from the project's
		/// configuration file.
		/// </summary>
		public override string GetCreationCode(string connectionString)
		{
			var code = new StringBuilder("var __configuration = new NHibernate.Cfg.Configuration();");
			foreach (var property in Properties)
				code.AppendFormat(" __configuration.SetProperty({0}, {1});", Literal(property.Key), Literal(property.Value));
			if (!String.IsNullOrEmpty(MappingAssembly))
				code.AppendFormat(" __configuration.AddAssembly({0});", Literal(MappingAssembly));
			code.AppendFormat(" var {0} = __configuration.BuildSessionFactory().OpenSession();", Name);
			return code.ToString();
		}
	}
}
