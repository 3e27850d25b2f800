/*
 * Supplies the Marketo-specific facts that the shared SSIS component code asks for: connection
 * manager names, provider factory, designer, icons, product name, component prefix and class id.
 * The constructor is private, so code reaches the class through the Instance field.
 * MarketoConnectionManager uses that instance as its Helper and to strip sensitive fields from a
 * connection string before it is returned or saved.
 */
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using Devart.Data.Marketo;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Devart.SSIS.Marketo
{
	using Devart.SSIS.Common;
	using Devart.SSIS.Common.Design;
	using Devart.SSIS.Marketo.Design;

	internal class MarketoConnectionInfo : ComponentInfoBase
	{
		private MarketoConnectionInfo()
		{
		}

		public override string GetConnectionManagerName()
		{
			return MarketoConnectionManager.ManagerElementName;
		}

		public override string GetConnectionType()
		{
			return MarketoConnectionManager.ConnectionTypeName;
		}

		public override string GetConnectionDisplayName()
		{
			return "Devart Marketo Connection Marketo";
		}

		public override DbProviderFactory GetProviderFactory()
		{
			return MarketoProviderFactory.Instance;
		}

		/// <summary>
		/// The cast throws InvalidCastException for any other builder type. Client Id, Client
		/// Secret and Proxy Password are each passed to CheckSecurityAttribute together with the
		/// excludeDesignTimeProperties flag.
		/// </summary>
		public override void RemoveSensitiveFields(DbConnectionStringBuilder builder, bool excludeDesignTimeProperties)
		{
			MarketoConnectionStringBuilder b = (MarketoConnectionStringBuilder)builder;
			CheckSecurityAttribute("Client Id", b, excludeDesignTimeProperties);
			CheckSecurityAttribute("Client Secret", b, excludeDesignTimeProperties);
			CheckSecurityAttribute("Proxy Password", b, excludeDesignTimeProperties);
		}

		/// <summary>
		/// Each call passes a property name without a space alongside its spaced builder keyword.
		/// Only client id and secret are copied; the domain is not.
		/// </summary>
		public override void ImportConnectionProperties(Microsoft.SqlServer.Dts.Runtime.ConnectionManager from, DbConnectionStringBuilder to)
		{
			CopyConnectionPropertyValue(from, to, "ClientId", "Client Id");
			CopyConnectionPropertyValue(from, to, "ClientSecret", "Client Secret");
		}

		public override ConnectionDesignerBase CreateDesigner()
		{
			return new MarketoDesigner();
		}

		public override string GetProductName()
		{
			return "Marketo";
		}

		public override Icon GetConnectionIcon()
		{
			// Every call opens the embedded resource stream again and returns a new Icon object.
			// The same holds for the source and lookup icons below.
			return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(MarketoConnectionManager.IconResourceName));
		}

		public override Icon GetSourceIcon()
		{
			return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.Source.ico"));
		}

		public override Icon GetLookupIcon()
		{
			return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.Lookup.ico"));
		}

		public override string GetComponentPrefix()
		{
			return "SSISMarketo";
		}

		public override string GetClassId()
		{
			return "{CB09CFAE-E780-45DC-AF47-932EF9F9F10E}";
		}

		/// <summary>
		/// This single instance serves as MarketoConnectionManager.Helper and strips sensitive
		/// fields in its GetConnectionString.
		/// </summary>
		public static MarketoConnectionInfo Instance = new MarketoConnectionInfo();
	}
}
