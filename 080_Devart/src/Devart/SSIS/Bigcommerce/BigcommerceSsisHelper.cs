/*
 * Supplies the BigCommerce details that the shared SSIS component base asks for: names, the
 * provider factory, icons from embedded resources, the configuration control and which
 * connection-string keys hold secrets. The connection manager uses one shared instance for license
 * checks and for preparing connection strings.
 */
using Devart.Data.Bigcommerce;
using Devart.SSIS.Bigcommerce.Design;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Runtime;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Devart.SSIS.Bigcommerce
{
    internal class BigcommerceSsisHelper : DataFlowComponentBase
    {
        private BigcommerceSsisHelper()
            : base()
        {
        }

        public override string GetEditorCaption() => BigcommerceConnectionManager.PersistName;

        public override string GetComponentDescription() => BigcommerceConnectionManager.ConnectionTypeName;

        public override string GetContactInfo() => BigcommerceConnectionManager.DisplayName;

        public override DbProviderFactory GetProviderFactory() => BigcommerceProviderFactory.Instance;

        /// <summary>
        /// Passes four secret keys, including the common Proxy Password, to MaskOrClearKey with the
        /// caller's mask flag. The builder must be a BigcommerceConnectionStringBuilder, or the
        /// cast throws.
        /// </summary>
        public override void ApplyConnectionOptions(DbConnectionStringBuilder connectionStringBuilder, bool mask)
        {
            var builder = (BigcommerceConnectionStringBuilder)connectionStringBuilder;
            MaskOrClearKey("Authentication Token", builder, mask);
            MaskOrClearKey("Access Token", builder, mask);
            MaskOrClearKey("Client Id", builder, mask);
            MaskOrClearKey("Proxy Password", builder, mask);
        }

        /// <summary>
        /// Reads the manager's full builder string instead of its ConnectionString property, which
        /// comes back with the secrets run through ApplyConnectionOptions. It then copies the three
        /// BigCommerce secrets into the target builder.
        /// </summary>
        public override void ApplyConnectionManagerSettings(ConnectionManager connectionManager, DbConnectionStringBuilder targetBuilder)
        {
            var connectionStringBuilder = new BigcommerceConnectionStringBuilder(((BigcommerceConnectionManager)connectionManager.InnerObject).GetBuilderConnectionString());
            CopyKeyToBuilder(connectionStringBuilder, targetBuilder, "Authentication Token");
            CopyKeyToBuilder(connectionStringBuilder, targetBuilder, "Client Id");
            CopyKeyToBuilder(connectionStringBuilder, targetBuilder, "Access Token");
        }

        public override ConnectionControlBase CreateConfigurationForm() => new BigcommerceConnectionControl();

        public override string GetConnectionLabel() => "BigCommerce";

        public override Icon GetLargeIcon() => new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(BigcommerceConnectionManager.IconResourceName));

        public override Icon GetSmallIcon() => new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Bigcommerce.Images.Source.ico"));

        public override Icon GetDisabledIcon() => new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Bigcommerce.Images.Lookup.ico"));

        public override string GetComponentClassName() => "SSISBigcommerce";

        public override string GetComponentCategory() => "{A76422E1-0A38-46DF-A10F-BBA5422490C9}";

        /// <summary>
        /// The private constructor makes this field the only way to get an instance.
        /// </summary>
        public static BigcommerceSsisHelper Instance = new BigcommerceSsisHelper();
    }
}
