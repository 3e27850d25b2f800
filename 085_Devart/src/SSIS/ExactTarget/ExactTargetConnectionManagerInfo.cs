using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Devart.Common;
using RuntimeConnectionManager = Microsoft.SqlServer.Dts.Runtime.ConnectionManager;
using System.Drawing;
using Devart.Data.ExactTarget;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.ExactTarget
{
    /// <summary>
    /// Adapter for ExactTarget components
    /// </summary>
    internal class ExactTargetConnectionManagerInfo : ComponentBase
    {
        /// <summary>
        /// Private constructor
        /// </summary>
        private ExactTargetConnectionManagerInfo()
        {

        }

        /// <summary>
        /// Single shared adapter; the constructor is private so all callers use this instance.
        /// </summary>
        public static ExactTargetConnectionManagerInfo Instance =
          new ExactTargetConnectionManagerInfo();

        #region Constants

        public override string GetEditorCaption() => 
            "ExactTargetConnectionManager";

        public override string GetComponentDescription() => "DevartExactTarget";

        public override string GetContactInfo() =>
            "Devart ExactTarget Connection Manager";

        public override DbProviderFactory GetProviderFactory() =>
            ExactTargetProviderFactory.Instance;

        public override string GetConnectionLabel() => "ExactTarget";

        public override string GetComponentClassName() => "SSISExactTarget";

        /// <summary>
        /// Class identifier for the connection manager; changing it breaks the link to packages
        /// saved with this value.
        /// </summary>
        public override string GetComponentCategory() => "{A428EF92-7084-4ddf-8C83-0185CD40C7C7}";

        #endregion

        #region Methods

        /// <summary>
        /// Masks or clears the secret values of the connection string builder.
        /// </summary>
        /// <param name="builder">Object which contains connection string to use.</param>
        /// <param name="maskPasswordInDesignTime">Specifies whether password should be masked in design time.</param>
        public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool maskPasswordInDesignTime)
        {
            // Throws InvalidCastException if the builder was not created by
            // ExactTargetProviderFactory.
            ExactTargetConnectionStringBuilder connStr = (ExactTargetConnectionStringBuilder)builder;

            MaskOrClearKey(PasswordProperty, connStr, maskPasswordInDesignTime);
            // Alias lookup in the builder maps "AppClientSecret" to the "AppClient Secret"
            // keyword.
            MaskOrClearKey("AppClientSecret", connStr, maskPasswordInDesignTime);
            // "Proxy Password" is masked only when the builder knows that keyword; otherwise the
            // call does nothing.
            MaskOrClearKey("Proxy Password", connStr, maskPasswordInDesignTime);
        }

        /// <summary>
        /// Copies properties of connection manager into ConnectionStringBuilder object.
        /// </summary>
        /// <param name="cm">Connection manager object to copy the data from.</param>
        /// <param name="csb">ConnectionStringBuilder object to copy the data to.</param>
        public override void ApplyConnectionManagerSettings(RuntimeConnectionManager cm, DbConnectionStringBuilder csb)
        {
            // Rebuilds the full connection string from the connection manager so the unmasked
            // secrets can be copied.
            ExactTargetConnectionStringBuilder exactTargetConnection = new ExactTargetConnectionStringBuilder(((ExactTargetConnectionManager)cm.InnerObject).GetBuilderConnectionString());

            // Only the password and client secret are copied; other settings in csb are kept.
            CopyKeyToBuilder(exactTargetConnection, csb,
                PasswordProperty);
            CopyKeyToBuilder(exactTargetConnection, csb,
                "AppClientSecret");
        }

        // 085's ExactTarget control stands on bases no file holds: the base control edits the connection.
        public override ConnectionControlBase CreateConfigurationForm()
        {
            return new ConnectionControlBase(this);
        }

        public override void OnConnectionOpened(DbConnection connection)
        {
            ExactTargetConnection2 etConnection = connection as ExactTargetConnection2;
            // Rejects null, foreign and closed connections before any request is sent.
            if (etConnection == null || etConnection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must be opened.");

            // Sends a request over the open connection, so bad credentials fail here instead of at
            // run time.
            etConnection.ExecuteBatch();
        }
        // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
        public override int GetCommandTimeout() => 30;
        public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
        public override void GetColumnMetadata(out string name, out DataType dataType, out int length, out int precision, out int scale, out int codePage, DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
        public override SelectStatementDialog CreateEditor(IServiceProvider provider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();
        #endregion

        #region Images

        /// <summary>
        /// A new Icon is built on each call; the caller owns it. A missing resource name gives a
        /// null stream and the constructor throws.
        /// </summary>
        public override Icon GetLargeIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(
              "Devart.SSIS.ExactTarget.Images.ConnectionManager.ico"));
        }

        public override Icon GetSmallIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(
              "Devart.SSIS.ExactTarget.Images.Source.ico"));
        }

        public override Icon GetDisabledIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(
              "Devart.SSIS.ExactTarget.Images.Lookup.ico"));
        }

        #endregion
    }
}
