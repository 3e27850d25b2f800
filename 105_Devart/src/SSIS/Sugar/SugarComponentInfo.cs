using System.Data.Common;
using System.Drawing;
using System.Reflection;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Data.Sugar;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Sugar.Design;

namespace Devart.SSIS.Sugar
{
	internal class SugarComponentInfo : ComponentInfoBase
	{
		/// <summary>
		/// Single shared instance; the private constructor prevents others.
		/// </summary>
		static public SugarComponentInfo Instance = new SugarComponentInfo();

		private SugarComponentInfo()
		{
		}

		#region Properties
		/// <summary>
		/// These names must match the constants in SugarConnectionManager and its DtsConnection
		/// attribute.
		/// </summary>
		public override string GetConnectionManagerName() { return "SugarConnectionManager"; }
		public override string GetConnectionType() { return "QuadeNiaugar"; }
		public override string GetConnectionDisplayName() { return "Devart Sugar Connection Manager"; }
		public override string GetShortName() { return "Sugar"; }
		#endregion

		#region Methods

		public override DbProviderFactory GetProviderFactory()
		{
			return SugarProviderFactory.Instance;
		}

		/// <summary>
		/// Throws InvalidCastException for any builder other than SugarConnectionStringBuilder;
		/// keys absent from the builder are skipped by MaskProperty.
		/// </summary>
		public override void ApplySecurityMasking(DbConnectionStringBuilder builder, bool hidePassword)
		{
			SugarConnectionStringBuilder sugarBuilder = (SugarConnectionStringBuilder)builder;
			MaskProperty(PasswordKey, sugarBuilder, hidePassword);
			MaskProperty("Proxy Password", sugarBuilder, hidePassword);
		}

		/// <summary>
		/// Copies only the password; the other settings come with the connection string itself.
		/// </summary>
		public override void CopyConnectionProperties(ConnectionManager manager, DbConnectionStringBuilder builder)
		{
			CopyProperty(manager, builder, PasswordKey, PasswordKey);
		}
		#endregion

		#region UI methods
		public override ConnectionControl CreateDesigner()
		{
			return new SugarConnectionControl();
		}

		/// <summary>
		/// Each call creates a new Icon from the embedded resource; a missing resource name yields
		/// a null stream and the constructor throws.
		/// </summary>
		public override Icon GetConnectionIcon()
		{
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Sugar.Images.ConnectionManager.ico"));
		}

		public override Icon GetSourceIcon()
		{
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Sugar.Images.Source.ico"));
		}

		public override Icon GetLookupIcon()
		{
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Sugar.Images.Lookup.ico"));
		}

		#region Registry values
		public override string GetComponentPrefix() { return "SSISSugar"; }
		/// <summary>
		/// Registry identifiers; changing them breaks lookup of components already registered.
		/// </summary>
		public override string GetClassId() { return "{E5D09B9C-E859-48b2-8124-21D97301FE6E}"; }
		#endregion

		#endregion
	}
}
