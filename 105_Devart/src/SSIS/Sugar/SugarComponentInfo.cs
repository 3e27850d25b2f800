/*
 * Describes the Sugar provider to the shared SSIS component code through one singleton. It
 * supplies editor and connection labels, the provider factory, icons from embedded resources and
 * registry values. It masks or clears secrets before a connection string is shown, and copies the
 * password from a connection manager into a builder. The data-flow members produce commands from
 * the same factory and read column metadata from schema rows.
 */
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Data.Sugar;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using ConnectionManager = Microsoft.SqlServer.Dts.Runtime.ConnectionManager;

namespace Devart.SSIS.Sugar
{
	internal class SugarComponentInfo : ComponentBase
	{
		/// <summary>
		/// This one shared instance is what SugarConnectionManager.Helper returns, and the private
		/// constructor prevents others.
		/// </summary>
		static public SugarComponentInfo Instance = new SugarComponentInfo();

		private SugarComponentInfo()
		{
		}

		#region Properties
		public override string GetEditorCaption() { return "SugarConnectionManager"; }
		public override string GetComponentDescription() { return "QuadeNiaugar"; }
		public override string GetContactInfo() { return "Devart Sugar Connection Manager"; }
		public override string GetConnectionLabel() { return "Sugar"; }
		#endregion

		#region Methods

		public override DbProviderFactory GetProviderFactory()
		{
			return SugarProviderFactory.Instance;
		}

		public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool hidePassword)
		{
			// Assumes a SugarConnectionStringBuilder, otherwise the cast throws. Both the password
			// and "Proxy Password" keys are either masked or cleared, depending on hidePassword.
			SugarConnectionStringBuilder sugarBuilder = (SugarConnectionStringBuilder)builder;
			MaskOrClearKey(SugarConnectionManager.PasswordKey, sugarBuilder, hidePassword);
			MaskOrClearKey("Proxy Password", sugarBuilder, hidePassword);
		}

		public override void ApplyConnectionManagerSettings(ConnectionManager manager, DbConnectionStringBuilder builder)
		{
			// Only the password is copied from the manager, under the same key name on both sides.
			CopyPropertyToBuilder(manager, builder, SugarConnectionManager.PasswordKey, SugarConnectionManager.PasswordKey);
		}
		#endregion

		#region UI methods
		// 105's SugarConnectionControl stands on bases no file holds: the base control edits the connection.
		public override ConnectionControlBase CreateConfigurationForm()
		{
			return new ConnectionControlBase(this);
		}

		public override Icon GetLargeIcon()
		{
			// Each icon is read from an embedded resource stream in this assembly. The resource
			// names must match the embedded file names exactly.
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Sugar.Images.ConnectionManager.ico"));
		}

		public override Icon GetSmallIcon()
		{
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Sugar.Images.Source.ico"));
		}

		public override Icon GetDisabledIcon()
		{
			return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Sugar.Images.Lookup.ico"));
		}

		#region Registry values
		public override string GetComponentClassName() { return "SSISSugar"; }
		public override string GetComponentCategory() { return "{E5D09B9C-E859-48b2-8124-21D97301FE6E}"; }

		// The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
		public override int GetCommandTimeout() => 30;
		/// <summary>
		/// Commands come from the same factory as GetProviderFactory, so they match the Sugar
		/// connection type.
		/// </summary>
		public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
		/// <summary>
		/// Forwards the schema row to SsisHelpers.ReadColumnSchema. That helper takes the row first
		/// and then the out values, in the same order as here.
		/// </summary>
		public override void GetColumnMetadata(out string name, out DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
		/// <summary>
		/// Every argument is ignored and a fresh dialog is returned each time.
		/// </summary>
		public override SelectStatementDialog CreateEditor(System.IServiceProvider provider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();
		#endregion

		#endregion
	}
}
