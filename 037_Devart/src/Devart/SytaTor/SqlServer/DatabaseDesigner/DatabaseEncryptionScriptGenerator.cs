/*
 * Builds a T-SQL script that creates or changes the database encryption key for one database, and
 * turns its encryption on or off, from the choices held in a dialog model. The constructor stores
 * the database and the model. Generate reads both and writes statements that are separated by GO.
 * Every object name passes through the SQL provider's name converter before it is appended.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.Shell;
using System.Text;

namespace Devart.SytaTor.SqlServer.DatabaseDesigner
{
    internal class DatabaseEncryptionScriptGenerator : IScriptGenerator
    {
        private const ValidateOptions NameValidateOptions = (ValidateOptions)64;

        private DatabaseEncryptionDialogModel model;
        private SqlDatabase database;

        public DatabaseEncryptionScriptGenerator(SqlDatabase database, DatabaseEncryptionDialogModel model)
        {
            // Null arguments are rejected here, so Generate can use both fields without checks.
            Devart.Guard.ArgumentNotNull(database, "database");
            Devart.Guard.ArgumentNotNull(model, "model");
            this.database = database;
            this.model = model;
        }

        public string Generate(IServerInformation serverInformation)
        {
            StringBuilder builder = new StringBuilder(256);
            ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();
            // Every script starts with this USE, because the encryption key statements act on the
            // current database.
            builder.Append("USE ").Append(nameConverter.Validate(database.Name, NameValidateOptions));

            // With no key yet, one is created; otherwise the existing key is altered.
            if (model.GetEncryptionKeyState() == EncryptionKeyState.None)
            {
                // Each new statement is preceded by a line break and GO, which puts it in its own
                // batch. The algorithm is appended as the model's text.
                builder.AppendLine().AppendLine("GO").AppendLine("CREATE DATABASE ENCRYPTION KEY").Append("WITH ALGORITHM = ").AppendLine((string)model.SelectedEncryptionAlgorithm).Append("ENCRYPTION BY SERVER ");
                // UseCertificate picks the protector, and only the chosen certificate's or
                // asymmetric key's name is written.
                if (model.UseCertificate)
                {
                    builder.Append("CERTIFICATE ").Append(nameConverter.Validate(model.SelectedCertificate, NameValidateOptions));
                }
                else
                {
                    builder.Append("ASYMMETRIC KEY ").Append(nameConverter.Validate(model.SelectedAsymmetricKey, NameValidateOptions));
                }

                // In this branch encryption can only be switched on, never off.
                if (model.EnableEncryption)
                {
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ").Append(nameConverter.Validate(database.Name, NameValidateOptions)).Append(" SET ENCRYPTION ON");
                }
            }
            else
            {
                // Regeneration and re-encryption are independent, so either, both or neither may
                // be emitted, always in this order.
                if (model.RegenerateEncryptionKey)
                {
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ENCRYPTION KEY REGENERATE WITH ALGORITHM = ").Append((string)model.SelectedEncryptionAlgorithm);
                }

                if (model.ReencryptEncryptionKey)
                {
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ENCRYPTION KEY ENCRYPTION BY SERVER ");
                    if (model.UseCertificate)
                    {
                        builder.Append("CERTIFICATE ").Append(nameConverter.Validate(model.SelectedCertificate, NameValidateOptions));
                    }
                    else
                    {
                        builder.Append("ASYMMETRIC KEY ").Append(nameConverter.Validate(model.SelectedAsymmetricKey, NameValidateOptions));
                    }
                }

                // For example, IsEncrypted true with EnableEncryption false emits SET ENCRYPTION
                // OFF, while equal values add nothing.
                if (model.EnableEncryption != database.IsEncrypted)
                {
                    builder.AppendLine().AppendLine("GO").Append("ALTER DATABASE ").Append(nameConverter.Validate(database.Name, NameValidateOptions)).Append(" SET ENCRYPTION ");
                    if (model.EnableEncryption)
                    {
                        builder.Append("ON");
                    }
                    else
                    {
                        builder.Append("OFF");
                    }
                }
            }

            // With an existing key, no option chosen and the state unchanged, the result is only
            // the USE line.
            return builder.ToString();
        }
    }
}
