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

namespace Devart.SSIS.ExactTarget
{
    /// <summary>
    /// Adapter for ExactTarget components
    /// </summary>
    internal class ExactTargetConnectionManagerInfo : SsisConnectionManagerBase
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

        public override string GetConnectionTypeName() => 
            "ExactTargetConnectionManager";

        public override string GetProviderName() => "DevartExactTarget";

        public override string GetDisplayName() =>
            "Devart ExactTarget Connection Manager";

        public override DbProviderFactory GetProviderFactory() =>
            ExactTargetProviderFactory.Instance;

        public override string GetShortName() => "ExactTarget";

        public override string GetComponentKey() => "SSISExactTarget";

        /// <summary>
        /// Class identifier for the connection manager; changing it breaks the link to packages
        /// saved with this value.
        /// </summary>
        public override string GetClassIdentifier() => "{A428EF92-7084-4ddf-8C83-0185CD40C7C7}";

        #endregion

        #region Methods

        /// <summary>
        /// Masks or clears the secret values of the connection string builder.
        /// </summary>
        /// <param name="builder">Object which contains connection string to use.</param>
        /// <param name="maskPasswordInDesignTime">Specifies whether password should be masked in design time.</param>
        public override void MaskSecrets(DbConnectionStringBuilder builder, bool maskPasswordInDesignTime)
        {
            // Throws InvalidCastException if the builder was not created by
            // ExactTargetProviderFactory.
            ExactTargetConnectionStringBuilder connStr = (ExactTargetConnectionStringBuilder)builder;

            MaskSetting(SsisComponentBase.PasswordKeyword, connStr, maskPasswordInDesignTime);
            // Alias lookup in the builder maps "AppClientSecret" to the "AppClient Secret"
            // keyword.
            MaskSetting("AppClientSecret", connStr, maskPasswordInDesignTime);
            // "Proxy Password" is masked only when the builder knows that keyword; otherwise the
            // call does nothing.
            MaskSetting("Proxy Password", connStr, maskPasswordInDesignTime);
        }

        /// <summary>
        /// Copies properties of connection manager into ConnectionStringBuilder object.
        /// </summary>
        /// <param name="cm">Connection manager object to copy the data from.</param>
        /// <param name="csb">ConnectionStringBuilder object to copy the data to.</param>
        public override void CopyFromConnectionManager(RuntimeConnectionManager cm, DbConnectionStringBuilder csb)
        {
            // Rebuilds the full connection string from the connection manager so the unmasked
            // secrets can be copied.
            ExactTargetConnectionStringBuilder exactTargetConnection = new ExactTargetConnectionStringBuilder(((ExactTargetConnectionManager)cm.InnerObject).BuildConnectionString());

            // Only the password and client secret are copied; other settings in csb are kept.
            CopySetting(exactTargetConnection, csb,
                SsisComponentBase.PasswordKeyword);
            CopySetting(exactTargetConnection, csb,
                "AppClientSecret");
        }

        public override Devart.SSIS.Common.Design.ConnectionEditorControl CreateEditor()
        {
            return new Design.ExactTargetConnectionControl();
        }

        public override void VerifyConnection(DbConnection connection)
        {
            ExactTargetConnection2 etConnection = connection as ExactTargetConnection2;
            // Rejects null, foreign and closed connections before any request is sent.
            if (etConnection == null || etConnection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must be opened.");

            // Sends a request over the open connection, so bad credentials fail here instead of at
            // run time.
            etConnection.ExecuteBatch();
        }
        #endregion

        #region Images

        /// <summary>
        /// A new Icon is built on each call; the caller owns it. A missing resource name gives a
        /// null stream and the constructor throws.
        /// </summary>
        public override Icon GetConnectionManagerIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(
              "Devart.SSIS.ExactTarget.Images.ConnectionManager.ico"));
        }

        public override Icon GetSourceIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(
              "Devart.SSIS.ExactTarget.Images.Source.ico"));
        }

        public override Icon GetLookupIcon()
        {
            return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(
              "Devart.SSIS.ExactTarget.Images.Lookup.ico"));
        }

        #endregion
    }
}
