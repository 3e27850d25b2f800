/*
 * Resolves the declaration under the editor caret into a server database object and produces its
 * script text or its object model. FindDeclaration looks up the declaration at the caret through
 * the declaration repository. GetObjectModel then turns the declaration's full name into name
 * parts, opens a server source connection for the target database and fills an object repository
 * from it. FindDbObjectModel walks the name parts down that repository to the matching model.
 * GetObjectText converts the model into a database object, decrypting it when that option is on,
 * and returns either its alter text or its DDL. Two shared, fixed option groups control the
 * scripting: one leaves object names unquoted and one quotes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Data.Common;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ZalbeLia.Core;


namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    public class SqlServerObjectProvider : ISqlObjectProvider
    {
        private readonly IZalbeLiaWindowHost host;
        private readonly IZalbeLiaEnvironmentDescriptor environment;
        private readonly IIocContainer container;
        private readonly IDeclarationResolver declarationResolver;
        private readonly IDeclarationRepository declarationRepository;
        private readonly ISchemaObjectNameConverter sqlNameConverter;
        public SqlServerObjectProvider(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment)
        {
            this.container = container;
            this.host = host;
            this.environment = environment;
            // The resolver is built for this environment, while the declaration repository comes
            // from the global service manager rather than from the container.
            declarationResolver = container.Resolve<IDeclarationResolver>(new object[] { environment });
            declarationRepository = ServiceManager.GetService<IDeclarationRepository>();
            sqlNameConverter = container.Resolve<ISchemaObjectNameConverter>();
        }

        public IDataConnectionSupport ConnectionSupport => environment.ConnectionSupport;

        public string DatabaseName => environment.DatabaseName;

        public Guid ProviderId => Constants.SqlProviderId;

        /// <summary>
        /// Throws MessageException when nothing is found at the caret or the found declaration is a
        /// script object. Any other failure is traced and rethrown unchanged.
        /// </summary>
        public async Task<string> GetObjectTextByPos(ObjectProviderTextType textType)
        {
            try
            {
                Point position = host.CaretPosition;
                IDeclaration declaration = FindDeclaration(position);
                if (declaration == null)
                    throw new MessageException(Devart.SytaTor.SqlServer.MsZalbeLiaSR.CannotFindObjectToOpen);

                if (declaration.IsScriptObject())
                    throw new MessageException(Devart.SytaTor.SqlServer.MsZalbeLiaSR.CannotFindScriptObjectToOpen);
                
                // CreateOrAlter is passed down as Any with the quoted options, so a procedure
                // yields quoted alter text. Every other text type passes through as it is, with
                // the unquoted options.
                return await GetObjectText(declaration, position,
                    textType != ObjectProviderTextType.CreateOrAlter ? textType : ObjectProviderTextType.Any,
                    textType != ObjectProviderTextType.CreateOrAlter ? optionsNoQuotes : optionsQuotes);
            }
            catch (MessageException)
            {
                // User-facing MessageExceptions are rethrown without tracing; only unexpected
                // exceptions are written to the tracer before being rethrown.
                throw;
            }
            catch (Exception e)
            {
                Tracer.WriteException(e);
                throw;
            }
        }

        /// <summary>
        /// Unlike GetObjectTextByPos, this returns null instead of throwing. That happens when no
        /// declaration is found, when the declaration's type does not contain the requested mask,
        /// or when it is a script object.
        /// </summary>
        public async Task<IDbObjectModel> GetObjectModelByPos(BitSet type)
        {
            Point position = host.CaretPosition;
            IDeclaration declaration = FindDeclaration(position);
            if (declaration == null || !declaration.Type.Contains(type) || declaration.IsScriptObject())
                return null;
            return await GetObjectModel(declaration, position);
        }

        public async Task<IDbObjectModel> GetObjectModelByPos()
        {
            Point position = host.CaretPosition;
            IDeclaration declaration = FindDeclaration(position);
            if (declaration == null || declaration.IsScriptObject())
                return null;
            return await GetObjectModel(declaration, position);
        }

        /// <summary>
        /// Both instances are static and shared by every provider. Clone returns the same object
        /// and SetValue does nothing, so callers cannot change them through the IOptionGroup
        /// interface.
        /// </summary>
        static readonly OptionGroup optionsNoQuotes = new OptionGroup();
        static readonly OptionGroup optionsQuotes = new QuotedOptionGroup();

        private async Task<string> GetObjectText(IDeclaration declaration, Point position, ObjectProviderTextType textType, IOptionGroup options)
        {
            // Besides this null check, a name part that cannot be resolved also ends in
            // MessageException, thrown from FindDbObjectModel.
            IDbObjectModel objectModel = await GetObjectModel(declaration, position);

            if (objectModel == null)
                throw new MessageException(Devart.SytaTor.SqlServer.MsZalbeLiaSR.CannotFindObjectToOpen);

            return GetObjectText(objectModel, textType, options);
        }

        /// <summary>
        /// For source-text objects, alter text is tried first unless CreateOnly is requested. If
        /// that text is null or empty, or the object is not a source-text object such as a table,
        /// the DDL text is generated instead.
        /// </summary>
        private string GetObjectText(IDbObjectModel objectModel, ObjectProviderTextType textType, IOptionGroup options)
        {
            IDbObject dbObject = GetDbObject(objectModel);
            string script = null;
            if (DbObjectType.SourceTextObjects.Contains(objectModel.Type))
            {
                if (textType != ObjectProviderTextType.CreateOnly)
                    script = dbObject.GetAlterText(null, options);
            }
            if (String.IsNullOrEmpty(script))
            {
                script = dbObject.GetDdlText(options, ConnectionSupport.ServerInformation);
            }
            return script;
        }

        private async Task<IDbObjectModel> GetObjectModel(IDeclaration declaration, Point position)
        {
            // The default owners at the caret supply the database when the name has no database
            // part, and they always supply the default schema for the connection.
            IDefaultNameMap nameMap = environment.GetDefaultOwners(position);
            // Each part of the declaration's full name becomes a NamePart holding its name and
            // declaration type, ordered from outermost to innermost.
            IList<NamePart> name = declaration.GetFullName(nameMap, (partName, type) => new NamePart() { Name = partName, Type = type })
                                  .ToList();

            try
            {
                // A name that includes a database part, such as [Db].[dbo].[T], selects Db.
                // Otherwise the current database at the caret is used.
                string database = name.FirstOrDefault(i => i.Type == DeclarationType.Database)?.Name
                    ?? nameMap.GetCurrentOwner(DeclarationType.Database);

                // The connection is resolved per call, keyed "ServerSource", for the chosen
                // database; its default owners are then set so unqualified names resolve against
                // that database and schema.
                IDbObjectSourceConnection connection = container.Resolve<IDbObjectSourceConnection>("ServerSource", ConnectionSupport, database);
                connection.DefaultOwners[(DbObjectType)DeclarationType.Database] = database;
                connection.DefaultOwners[(DbObjectType)DeclarationType.Schema] = nameMap.GetCurrentOwner(DeclarationType.Schema);

                IObjectRepository repository = await GetObjectRepository(name, connection);

                return FindDbObjectModel(repository, name);
            }
            catch
            {
                // Logs the full name as [name]:type pairs joined with dots before rethrowing, so
                // failed lookups can be traced to the exact name.
                Tracer.WriteErrorLine(string.Join(".", name.Select(i => $"[{i.Name}]:{i.Type}")));
                throw;
            }
        }

        private IDbObject GetDbObject(IDbObjectModel objectModel)
        {
            // The transformer builds the database object from the model. Decryption runs only when
            // the DecryptEncryptedObjects option is true, using the model's database name or,
            // failing that, the connection's database.
            IDbObject dbObject = container.Resolve<IDbObjectTransformer>().ToDbObjectFromModel(container, objectModel, ConnectionSupport.ServerInformation);
            if ((bool)ServiceManager.Options.GetValue("ZalbeLiaSqlServer", "DecryptEncryptedObjects"))
                container.Resolve<ISourceObjectDecryptor>().DecryptObjects(ModelUtils.GetDatabaseName(objectModel) ?? ConnectionSupport.Database,
                        new List<IDbObject>() { dbObject }, ConnectionSupport);
            return dbObject;
        }

        /// <summary>
        /// For parts A then B, the first step searches the repository's root objects of A's type
        /// and the next searches the members of A's match. A function part matches any member in
        /// the functions or aggregate mask. Names are compared with the schema name converter, and
        /// an empty name list returns null.
        /// </summary>
        private IDbObjectModel FindDbObjectModel(IObjectRepository repository, IEnumerable<NamePart> fullName)
        {
            IDbObjectModel objectModel = null;
            foreach (var name in fullName)
            {
                IEnumerable<IDbObjectModel> selection;
                if (objectModel == null)
                    selection = repository.GetRootObjects((DbObjectType)name.Type);
                else if (DeclarationType.Functions.Contains(name.Type))
                    selection = objectModel.Members.GetMembersByMask(DbObjectType.Functions | DbObjectType.Aggregate);
                else
                    selection = objectModel.Members.GetMembersOfType((DbObjectType)name.Type);

                objectModel = selection.FirstOrDefault(m => sqlNameConverter.Compare(m.Name, name.Name) == 0);
                if (objectModel == null)
                {
                    // The log includes how many candidates were searched, which enumerates the
                    // selection a second time.
                    Tracer.WriteErrorLine($"Failed to find object {name.Name} of type {name.Type} ({selection.Count()})");
                    throw new MessageException(Devart.SytaTor.SqlServer.MsZalbeLiaSR.CannotFindObjectToOpen);
                }
            }
            return objectModel;
        }

        private async Task<IObjectRepository> GetObjectRepository(IEnumerable<NamePart> fullName, IDbObjectSourceConnection connection)
        {
            try
            {
                IServerObjectMapper mapper = container.Resolve<IServerObjectMapper>(connection);
                // The reader provider is resolved with the full name, so the repository is loaded
                // through the reader provider bound to that name.
                mapper.ReaderProvider = container.Resolve<IServerReaderProvider>("ZalbeLia", fullName);

                IObjectRepository repository = container.Resolve<IObjectRepository>(new RepositoryOptions(connection));
                repository.Mapper = mapper;
                // FillAsync must finish before the repository is returned, because
                // FindDbObjectModel reads it right afterwards.
                await repository.FillAsync(null);
                return repository;
            }
            catch (NotSupportedException e)
            {
                // A NotSupportedException keeps its message but becomes a MessageException.
                // GetObjectModel's catch logs the name and passes it on.
                throw new MessageException(e.Message, e);
            }
        }

        private IDeclaration FindDeclaration(Point position)
        {
            DeclarationByPositionSearchStrategy strategy = new DeclarationByPositionSearchStrategy(
                position, false, declarationResolver, environment.GetDefaultOwners(position));
            // The asynchronous lookup is waited on through Result, so this method blocks until the
            // declarations are found.
            return declarationRepository.GetDeclarations<IDeclaration>(strategy, environment.LegalScopes).Result;
        }

        /// <summary>
        /// Holds a fixed set of option values. Reading a name that is not in the dictionary throws
        /// KeyNotFoundException, and IsOptionSupported lets a caller check a name first.
        /// </summary>
        private class OptionGroup : IOptionGroup, ICloneable
        {
            protected Dictionary<string, object> values;
            public OptionGroup()
            {
                values = new Dictionary<string, object>();
                values["UseDelimiter"] = true;
                values["IncludeUseDatabase"] = true;
                values["ScriptChangeTracking"] = false;
                values["IgnoreFullTextCatalogPath"] = true;
                values["ScriptUseDatabase"] = true;
                values["IncludeDatabaseNameInScript"] = true;
                values["CheckObjectExistence"] = false;
                values["ExcludeDependencies"] = true;
                values["UseSchemaNamePrefix"] = true;
                values["ScriptDataCompression"] = false;
                values["ScriptExtendedProperties"] = true;
                values["ScriptPermissions"] = false;
                values["UserDataTypesToSystem"] = false;
                values["AnsiPadding"] = false;
                values["IgnoreCollations"] = true;
                values["IgnoreIdentity"] = false;
                values["IgnoreBoundRulesDefaults"] = true;
                values["IgnoreCheckConstraints"] = false;
                values["IgnoreDefaultConstraints"] = false;
                values["IncludeFilesAndFilegroups"] = true;
                values["IgnoreFilegroupsPartitionSchemes"] = false;
                values["IgnoreForeignKeys"] = false;
                values["IgnoreIndexes"] = true;
                values["IncludePartitionClause"] = false;
                values["IgnorePrimaryKeys"] = false;
                values["IgnoreStatistics"] = true;
                values["IncludeTriggers"] = false;
                values["IgnoreTableDMLTriggers"] = true;
                values["IgnoreUniqueKeys"] = false;
                values["IgnoreFullTextSearch"] = true;
                values["UseCreateOrReplace"] = false;
                values["IgnoreQuotedIdentifierAndANSINulls"] = false;
            }

            /// <summary>
            /// Returns this instance rather than a copy, which the unchangeable shared state
            /// allows.
            /// </summary>
            public object Clone()
            {
                return this;
            }

            /// <summary>
            /// CopyTo, Load, Save, SetDefaults and SetValue are empty, so the values set in the
            /// constructor are the only ones ever seen.
            /// </summary>
            public void CopyTo(IOptionGroup options)
            {

            }

            /// <summary>
            /// Defaults and current values are the same, because both read the one dictionary.
            /// </summary>
            public object GetDefaultValue(string name)
            {
                return GetValue(name);
            }

            public T GetDefaultValue<T>(string name)
            {
                return GetValue<T>(name);
            }

            public object GetValue(string name)
            {
                return values[name];
            }

            public T GetValue<T>(string name)
            {
                // The stored boxed value is cast directly, so asking for a type other than the
                // stored one, such as int for a bool option, throws InvalidCastException.
                return (T)values[name];
            }

            public bool IsOptionSupported(string name)
            {
                return values.ContainsKey(name);
            }

            public void Load(System.Xml.XmlReader reader)
            {

            }

            public void Load(Microsoft.Win32.RegistryKey key)
            {

            }

            public void Save(System.Xml.XmlWriter writer)
            {

            }

            public void Save(Microsoft.Win32.RegistryKey key)
            {

            }

            public void SetDefaults()
            {

            }

            public void SetValue(string name, object value)
            {

            }
        }

        /// <summary>
        /// Adds QuoteObjectNames as true. The base group lacks that key, so IsOptionSupported
        /// returns false for it there.
        /// </summary>
        private class QuotedOptionGroup : OptionGroup
        {
            public QuotedOptionGroup()
            {
                values["QuoteObjectNames"] = true;
            }
        }
    }
}
