/*
 * Builds a T-SQL script from the view model and the database's current state, with statements
 * separated by GO. An unencrypted database gets CREATE DATABASE ENCRYPTION KEY and, if the switch
 * is on, SET ENCRYPTION ON. An encrypted database gets any mix of key regeneration, re-encryption
 * by a server certificate or asymmetric key, and an ON/OFF toggle that is emitted only when the
 * switch differs from the database's state. All object names pass through the provider's name
 * converter with the Keyword option.
 */
namespace Devart.SytaTor.SqlServer.DatabaseEncryption
{
    using System.Text;
    using Devart;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjects.SqlServer;
    using Devart.Shell;

    internal class EncryptionScriptGenerator : IScriptGenerator
    {
        private EncryptionViewModel model;
        private SqlDatabase database;

        public EncryptionScriptGenerator(SqlDatabase database, EncryptionViewModel model)
        {
            Guard.ArgumentNotNull(database, "database");
            Guard.ArgumentNotNull(model, "model");

            this.database = database;
            this.model = model;
        }

        /// <summary>
        /// For example, with no encryption, AES_256, certificate C and the switch on, the output is
        /// USE, GO, CREATE DATABASE ENCRYPTION KEY, WITH ALGORITHM = AES_256, ENCRYPTION BY SERVER
        /// CERTIFICATE C, GO, then ALTER DATABASE with the name followed by SET ENCRYPTION ON. No
        /// trailing GO is added.
        /// </summary>
        public string Generate(IServerInformation serverInfo)
        {
            StringBuilder builder = new StringBuilder(256);
            ISchemaObjectNameConverter converter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();

            // Every branch starts with USE, so the encryption-key statements below apply to this
            // database.
            builder.Append("USE ").Append(converter.Validate(database.Name, Devart.SytaTor.ValidateOptions.Keyword));

            if (model.EncryptionState == EncryptionState.NoEncryption)
            {
                builder.AppendLine().AppendLine("GO")
                       .AppendLine("CREATE DATABASE ENCRYPTION KEY")
                       .Append("WITH ALGORITHM = ").AppendLine((string)model.SelectedEncryptionAlgorithm)
                       .Append("ENCRYPTION BY SERVER ");

                if (model.UseCertificate)
                    builder.Append("CERTIFICATE ").Append(converter.Validate(model.SelectedCertificate, Devart.SytaTor.ValidateOptions.Keyword));
                else
                    builder.Append("ASYMMETRIC KEY ").Append(converter.Validate(model.SelectedAsymmetricKey, Devart.SytaTor.ValidateOptions.Keyword));

                if (model.EnableEncryption)
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ").Append(converter.Validate(database.Name, Devart.SytaTor.ValidateOptions.Keyword)).Append(" SET ENCRYPTION ON");
            }
            else
            {
                // When both are requested, regeneration is written before re-encryption.
                if (model.RegenerateEncryptionKey)
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ENCRYPTION KEY REGENERATE WITH ALGORITHM = ").Append((string)model.SelectedEncryptionAlgorithm);

                if (model.ReencryptEncryptionKey)
                {
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ENCRYPTION KEY ENCRYPTION BY SERVER ");
                    if (model.UseCertificate)
                        builder.Append("CERTIFICATE ").Append(converter.Validate(model.SelectedCertificate, Devart.SytaTor.ValidateOptions.Keyword));
                    else
                        builder.Append("ASYMMETRIC KEY ").Append(converter.Validate(model.SelectedAsymmetricKey, Devart.SytaTor.ValidateOptions.Keyword));
                }

                // Compared against the database's stored state, as in the presenter's CanExecute,
                // so an unchanged switch emits nothing.
                if (model.EnableEncryption != this.database.IsEncrypted)
                {
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ").Append(converter.Validate(database.Name, Devart.SytaTor.ValidateOptions.Keyword)).Append(" SET ENCRYPTION ");
                    if (model.EnableEncryption)
                        builder.Append("ON");
                    else
                        builder.Append("OFF");
                }
            }

            return builder.ToString();
        }
    }
}
