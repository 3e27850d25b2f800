/*
 * Holds profiler settings saved through data contract serialization: named connection strings plus
 * namespace, type-name and method-name filter lists. ProvideDefaults must run after construction
 * or deserialization, before the other members are used, because it creates any missing dictionary
 * or list. CreateStackFilter then passes the three filter lists to a ProfilerRequestParameters.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Devart.LinqInsight.Profiler;
using Devart.LinqInsight.Profiler.Commands;

namespace Devart.LinqInsight.VSPackage
{
	[DataContract(Name="Settings")]
	internal sealed class Settings
	{
		private Dictionary<string, string> connectionStrings;
		private List<string> namespaceFilter;
		private List<string> typeNameFilter;
		private List<string> methodNameFilter;

		/// <summary>
		/// Serializes and restores a copy of the dictionary, so the serializer never holds the live
		/// instance.
		/// </summary>
		[DataMember(Name="ConnectionStrings")]
		private Dictionary<string, string> SerializedConnections
		{
			get
			{
				return new Dictionary<string, string>(connectionStrings);
			}
			set
			{
				connectionStrings = new Dictionary<string, string>(value);
			}
		}

		[DataMember(Name = "NamespaceFilter")]
		internal List<string> NamespaceFilter
		{
			get { return namespaceFilter;}
			private set { namespaceFilter = value;}
		}

		[DataMember(Name = "TypeNameFilter")]
		internal List<string> TypeNameFilter
		{
			get { return typeNameFilter;}
			private set { typeNameFilter = value;}
		}

		[DataMember(Name = "MethodNameFilter")]
		internal List<string> MethodNameFilter
		{
			get { return methodNameFilter;}
			private set { methodNameFilter = value;}
		}

		#region Methods

		internal string GetConnectionString(string key)
		{
			string connectionString;
			// A missing key leaves connectionString null, so callers get null rather than an
			// exception.
			connectionStrings.TryGetValue(key, out connectionString);
			return connectionString;
		}

		internal void SetConnectionString(string key, string value)
		{
			// A null value is stored as an empty string, so that key later reads back as empty
			// rather than null.
			if (value == null)
				value = string.Empty;

			connectionStrings[key] = value;
		}

		internal void ProvideDefaults()
		{
			if (connectionStrings == null)
				connectionStrings = new Dictionary<string, string>();

			// Defaults fill only null lists; an empty list loaded from storage stays empty and
			// does not get System and Devart.
			if (NamespaceFilter == null)
			{
				NamespaceFilter = new List<string>();
				NamespaceFilter.Add("System");
				NamespaceFilter.Add("Devart");
			}
			if (TypeNameFilter == null)
			{
				TypeNameFilter = new List<string>();
			}
			if (MethodNameFilter == null)
			{
				MethodNameFilter = new List<string>();
			}
		}
		
		internal ProfilerRequestParameters CreateStackFilter()
		{
			ProfilerRequestParameters filter = new ProfilerRequestParameters();

			filter.SetFilter(NamespaceFilter, TypeNameFilter, MethodNameFilter);

			return filter;
		}
 
		#endregion
	}
}
