/*
 * Turns a declaration's full name, given as an ordered sequence of typed name parts, into a set of
 * metadata readers registered with a server reader context. FillReaders walks the parts with one
 * shared enumerator. FillServerReaders takes the first part (database or login),
 * FillDatabaseReaders the second and FillSchemaReaders the third, and each hands the enumerator
 * down. The kind of the last part read picks an Add method, which creates readers, links each to a
 * parent by name through SetParent and adds them to the context. The server version number and the
 * IsSqlAzure property decide which readers are added, or whether NotSupportedException is thrown
 * instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.ZalbeLia.Navigation
{
    /// <summary>
    /// The only state is the sequence of name parts. Each FillReaders call asks that sequence for a
    /// new enumerator, so every fill starts again from the first part; everything else comes from
    /// the context passed in.
    /// </summary>
    internal class DeclarationReaderProvider : IServerReaderProvider
    {
        #region fields
        /// <summary>
        /// Parts of the full name, outermost first, such as database, then schema, then object.
        /// Each part carries a Type that is cast to DbObjectType and a Name that is passed to
        /// reader constructors.
        /// </summary>
        private readonly IEnumerable<NamePart> declarationFullName;
        #endregion fields

        /// <summary>
        /// Returns a new SqlServerModel for the given location, with its Name set to an empty
        /// string. The name parts are not consulted here, so the model is the same whatever
        /// declaration this provider was built for.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        public Devart.SytaTor.IDbObjectModel GetServerModel(Devart.SytaTor.ILocation serverInfo)
        {
            SqlServerModel model;

            model = new SqlServerModel(serverInfo);
            model.Name = string.Empty;

            return model;
        }

        #region constructors
        /// <summary>
        /// The sequence is only stored here and is enumerated later, in FillReaders. It must
        /// therefore still yield its parts when readers are filled; a lazily built sequence is
        /// evaluated at that time, not at construction.
        /// </summary>
        public DeclarationReaderProvider(IEnumerable<NamePart> declarationFullName)
        {
            Guard.ArgumentNotNull(declarationFullName, "declarationFullName");

            this.declarationFullName = declarationFullName;
        }
        #endregion constructors

        public void PrepareReaders(Devart.SytaTor.IDataConnectionSupport connection, IServerReaderContext context)
        {
        }

        /// <summary>
        /// Example: the parts Database db1, Schema dbo, Table Orders lead FillServerReaders to add
        /// the database reader, FillDatabaseReaders to add a schema reader for dbo, and
        /// FillSchemaReaders to call AddTableReaders for Orders. Once an Add method has been
        /// chosen, no further part is read, so a fourth part would be ignored.
        /// </summary>
        public void FillReaders(IServerReaderContext context)
        {
            // One enumerator is shared by all three levels, so each MoveNext call at a deeper
            // level moves on to the next name part rather than starting over.
            FillServerReaders(context, declarationFullName.GetEnumerator());
        }

        /// <summary>
        /// Reads the IsSqlAzure property from the server info and unboxes it with a cast. A null or
        /// non-bool value makes the cast throw rather than count as false. The property is read
        /// again on every call, and most Add methods call this method one or more times.
        /// </summary>
        private bool IsSqlAzure(IServerReaderContext context)
        {
            return (bool)context.ServerInfo.GetProperty("IsSqlAzure");
        }

        /// <summary>
        /// Handles the first name part. An empty sequence throws ArgumentException before any
        /// reader is added. A Database part adds the database reader and goes on to the next part;
        /// a Login part adds only a login reader, and no later part is read.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void FillServerReaders(IServerReaderContext context, IEnumerator<NamePart> parts)
        {
            // Current may only be read after MoveNext has returned true; here false means the full
            // name contained no parts at all.
            if (!parts.MoveNext())
            {
                throw new ArgumentException("Failed to create metadata reader: Name cannot be empty!");
            }

            DbObjectType type = (DbObjectType)parts.Current.Type;
            string partName = parts.Current.Name;

            // The database reader is added to the context first and then passed down, so that
            // readers built at deeper levels can take its Name as their parent.
            if (DbObjectType.Database == type)
            {
                SqlServerDatabaseReader reader = new SqlServerDatabaseReader();
                context.AddReader(reader);

                FillDatabaseReaders(reader, parts, context);
            }

            else if (DbObjectType.Login == type && !IsSqlAzure(context))
            {
                // The login reader receives the part's name and gets no parent link or child
                // readers.
                SqlServerLoginReader reader = new SqlServerLoginReader(partName);
                context.AddReader(reader);
            }
            else
            {
                // Reached for any first part other than Database or Login, and for a Login part
                // when IsSqlAzure is true. The message is formatted with the unsupported kind.
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, type));
            }
        }

        /// <summary>
        /// Handles the second name part. With no part left, the request is for the database itself,
        /// and AddDatabaseReaders adds database-level readers. A Schema part adds a schema reader
        /// and continues into FillSchemaReaders. Any other kind is matched against the chain of
        /// checks below and hands its name to one Add method, which reads no further parts. An
        /// unmatched kind throws NotSupportedException.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void FillDatabaseReaders(SqlServerDatabaseReader reader, IEnumerator<NamePart> parts, IServerReaderContext context)
        {
            if (!parts.MoveNext())
            {
                // Example: with only the part Database db1, the database reader is already in the
                // context and AddDatabaseReaders adds the rest; on Azure it adds nothing more.
                AddDatabaseReaders(context, reader);
                return;
            }

            DbObjectType type = (DbObjectType)parts.Current.Type;
            string partName = parts.Current.Name;

            // Schema is tested first and returns. As a result, the Trigger branch below handles
            // only triggers named directly under a database, while a trigger under a schema
            // reaches AddSchemaTriggerReaders through FillSchemaReaders.
            if (DbObjectType.Schema == type)
            {
                SqlServerSchemaReader schema = new SqlServerSchemaReader(partName);
                // The schema reader's parent is the database reader's Name. Readers for the
                // schema's children extend this chain by naming the schema reader as their parent.
                schema.SetParent(reader.Name);
                context.AddReader(schema);

                FillSchemaReaders(schema, context, parts);
                return;
            }

            if (DbObjectType.Assembly == type)
            {
                AddAssemblyReaders(context, reader, partName);
            }

            else if (DbObjectType.DatabasePrincipals.Contains(type))
            {
                // DatabasePrincipals is a set of kinds tested with Contains. AddPrincipalReaders
                // then narrows the kind to User or one of the two role kinds and throws for any
                // other kind.
                AddPrincipalReaders(context, reader, partName, type);
            }

            else if (DbObjectType.FulltextCatalog == type)
            {
                AddFulltextCatalogReaders(context, reader, partName);
            }

            else if (DbObjectType.FulltextStoplist == type)
            {
                AddFulltextStoplistReaders(context, reader, partName);
            }

            else if (DbObjectType.SearchPropertyList == type)
            {
                AddSearchPropertyListReaders(context, reader, partName);
            }

            else if ((DbObjectType.PartitionFunction | DbObjectType.PartitionScheme).Contains(type))
            {
                // The two partition kinds are combined with | and tested with Contains here;
                // AddPartitionReaders tells them apart again.
                AddPartitionReaders(context, reader, partName, type);
            }

            else if (DbObjectType.Certificate == type)
            {
                AddCertificateReaders(context, reader, partName);
            }

            else if (DbObjectType.Trigger == type)
            {
                AddDatabaseTriggerReaders(context, reader, partName);
            }

            else if (DbObjectType.MessageType == type)
            {
                AddMessageTypeReaders(context, reader, partName);
            }

            else if (DbObjectType.Contract == type)
            {
                AddContractReaders(context, reader, partName);
            }

            else if (DbObjectType.Service == type)
            {
                AddServiceReaders(context, reader, partName);
            }

            else if (DbObjectType.Route == type)
            {
                AddRouteReaders(context, reader, partName);
            }

            else if (DbObjectType.RemoteServiceBinding == type)
            {
                AddRemoteServiceBindingReaders(context, reader, partName);
            }

            else if (DbObjectType.BrokerPriority == type)
            {
                AddBrokerPriorityReaders(context, reader, partName);
            }

            else if (DbObjectType.ColumnMasterKey == type)
            {
                // Unlike the other branches, this one passes no name: the column master key reader
                // is created without the part's name.
                AddColumnMasterKeyReaders(context, reader);
            }

            else
            {
                // Any second-level kind not listed above ends here, after the database reader has
                // already been added to the context.
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, type));
            }
        }

        /// <summary>
        /// Handles the third name part, with the schema reader from FillDatabaseReaders as the
        /// parent. With no third part, the request is for the schema itself. Otherwise the part's
        /// kind selects one Add method that takes the schema reader and the name, and an unmatched
        /// kind throws NotSupportedException.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void FillSchemaReaders(SqlServerSchemaReader schema, IServerReaderContext context, IEnumerator<NamePart> parts)
        {
            if (!parts.MoveNext())
            {
                // A schema dependencies reader is added only at version numbers of 9000000 or
                // more; below that, the schema reader stands alone. Example: 8000000 adds nothing
                // here, while 10000000 adds one reader linked to the schema.
                if (context.ServerInfo.ServerVersionNumber >= 9000000)
                {
                    SqlServerSchemaDependenciesReader schemaDependencies = new SqlServerSchemaDependenciesReader(schema.GetSchemaName());
                    schemaDependencies.SetParent(schema.Name);
                    context.AddReader(schemaDependencies);
                }
                return;
            }

            DbObjectType type = (DbObjectType)parts.Current.Type;
            string partName = parts.Current.Name;

            if (DbObjectType.XmlSchemaCollection == type)
            {
                AddXmlSchemaCollectionReaders(context, schema, partName);
            }

            else if (DbObjectType.UserDataTypes.Contains(type))
            {
                // UserDataTypes groups the type kinds. The exact kind is passed on so that
                // AddUserDataTypeReaders can choose among user data types, CLR types and table
                // types.
                AddUserDataTypeReaders(context, schema, partName, type);
            }

            else if (DbObjectType.Table == type)
            {
                AddTableReaders(context, schema, partName);
            }

            else if (DbObjectType.View == type)
            {
                AddViewReaders(context, schema, partName);
            }

            else if (DbObjectType.Functions.Contains(type))
            {
                // Functions groups the function kinds. The exact kind is passed on so that
                // table-valued functions get their extra column and tracking readers.
                AddFunctionReaders(context, schema, partName, type);
            }

            else if (DbObjectType.Procedure == type)
            {
                AddProcedureReaders(context, schema, partName);
            }

            else if (DbObjectType.Trigger == type)
            {
                // The same Trigger kind is handled by AddDatabaseTriggerReaders when it is the
                // second part; here, as a third part, it is a trigger inside the schema.
                AddSchemaTriggerReaders(context, schema, partName);
            }

            else if (DbObjectType.Synonym == type)
            {
                AddSynonymReaders(context, schema, partName);
            }

            else if (DbObjectType.Sequence == type)
            {
                AddSequenceReaders(context, schema, partName);
            }

            else if (DbObjectType.Queue == type)
            {
                AddQueueReaders(context, schema, partName);
            }

            else if (DbObjectType.Rule == type)
            {
                AddRuleReaders(context, schema, partName);
            }

            else if (DbObjectType.Default == type)
            {
                AddDefaultReaders(context, schema, partName);
            }

            else
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, type));
            }
        }

        /// <summary>
        /// Adds readers for a database that is opened on its own, each linked to the database
        /// reader's Name. On Azure nothing is added beyond the database reader. Otherwise message
        /// types and contracts are always added, broker priorities at 9000000 or more, and audits
        /// with audit specifications at 13000000 or more. Example: version 11000000 gives broker
        /// priorities, message types and contracts, but no audit readers.
        /// </summary>
        private void AddDatabaseReaders(IServerReaderContext context, SqlServerDatabaseReader database)
        {
            if (IsSqlAzure(context))
                return;

            if (context.ServerInfo.ServerVersionNumber >= 13000000)
            {
                SqlServerAuditReader audit = new SqlServerAuditReader();
                audit.SetParent(database.Name);
                context.AddReader(audit);

                SqlServerAuditSpecificationReader auditSpecification = new SqlServerAuditSpecificationReader();
                auditSpecification.SetParent(database.Name);
                context.AddReader(auditSpecification);
            }

            if (context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerBrokerPrioritiesReader brokerPriority = new SqlServerBrokerPrioritiesReader();
                brokerPriority.SetParent(database.Name);
                context.AddReader(brokerPriority);
            }

            // Message type and contract readers have no version condition; they are added on every
            // non-Azure server.
            SqlServerMessageTypesReader messageType = new SqlServerMessageTypesReader();
            messageType.SetParent(database.Name);
            context.AddReader(messageType);

            SqlServerContractsReader contract = new SqlServerContractsReader();
            contract.SetParent(database.Name);
            context.AddReader(contract);
        }

        /// <summary>
        /// Throws when on Azure or below 11000000, before any of this method's readers is added;
        /// the database reader added earlier stays in the context. Otherwise adds the property list
        /// reader under the database and an index property reader under the property list reader,
        /// both built from the same list name.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void AddSearchPropertyListReaders(IServerReaderContext context, SqlServerDatabaseReader database, string searchListName)
        {
            if (IsSqlAzure(context) || context.ServerInfo.ServerVersionNumber < 11000000)
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.SearchPropertyList));
            }

            SqlServerFullTextSearchPropertyListReader SqlServerFullTextSearchPropertyListReader = new SqlServerFullTextSearchPropertyListReader(searchListName);
            SqlServerFullTextSearchPropertyListReader.SetParent(database.Name);
            context.AddReader(SqlServerFullTextSearchPropertyListReader);

            SqlServerFullTextIndexPropertyReader fullTextIndexPropertyReader = new SqlServerFullTextIndexPropertyReader(searchListName);
            // The index property reader names the property list reader as its parent rather than
            // the database, which makes it a second level below the database.
            fullTextIndexPropertyReader.SetParent(SqlServerFullTextSearchPropertyListReader.Name);
            context.AddReader(fullTextIndexPropertyReader);
        }

        /// <summary>
        /// Adds the assembly reader under the database and the assembly file reader under the
        /// assembly reader, with no version or Azure check. The dependencies reader is added under
        /// the database, and only at 9000000 or more on a non-Azure server.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddAssemblyReaders(IServerReaderContext context, SqlServerDatabaseReader database, string assemblyName)
        {
            SqlServerAssembliesReader assembly = new SqlServerAssembliesReader(assemblyName);
            assembly.SetParent(database.Name);
            context.AddReader(assembly);

            SqlServerAssemblyFileReader assemblyFile = new SqlServerAssemblyFileReader(assemblyName);
            assemblyFile.SetParent(assembly.Name);
            context.AddReader(assemblyFile);

            if (context.ServerInfo.ServerVersionNumber >= 9000000 && !IsSqlAzure(context))
            {
                SqlServerAssemblyDependenciesReader SqlServerAssemblyDependenciesReader = new SqlServerAssemblyDependenciesReader(assemblyName);
                SqlServerAssemblyDependenciesReader.SetParent(database.Name);
                context.AddReader(SqlServerAssemblyDependenciesReader);
            }
        }

        /// <summary>
        /// Picks readers by the exact kind. User data types and CLR types each get one reader under
        /// the schema. Table types need version 10000000 or more; below that they reach the else
        /// branch, like any other kind, and throw. Example: UserTableType at 9000000 fails the
        /// third test and raises NotSupportedException.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddUserDataTypeReaders(IServerReaderContext context, SqlServerSchemaReader schema, string typeName, DbObjectType type)
        {
            if (type == DbObjectType.UserDataType)
            {
                SqlServerUserDataTypeReader typeReader = new SqlServerUserDataTypeReader(typeName, schema.GetSchemaName());
                typeReader.SetParent(schema.Name);
                context.AddReader(typeReader);
            }
            else if (type == DbObjectType.ClrDataType)
            {
                SqlServerClrDataTypeReader typeReader = new SqlServerClrDataTypeReader(typeName, schema.GetSchemaName());
                typeReader.SetParent(schema.Name);
                context.AddReader(typeReader);
            }
            else if (context.ServerInfo.ServerVersionNumber >= 10000000 && type == DbObjectType.UserTableType)
            {
                // All six table type readers are built from the same type name and schema name,
                // then linked and added in separate passes below.
                SqlServerTableTypeReader tableTypeReader = new SqlServerTableTypeReader(typeName, schema.GetSchemaName());
                SqlServerTableTypeColumnReader columnReader = new SqlServerTableTypeColumnReader(typeName, schema.GetSchemaName());
                SqlServerTableTypeConstraintReader constraintReader = new SqlServerTableTypeConstraintReader(typeName, schema.GetSchemaName());
                SqlServerTableSimpleReader constraintSubscriptionReader = new SqlServerTableSimpleReader(DbObjectType.UserTableType, typeName, schema.GetSchemaName());
                SqlServerTableTypeIndexReader indexReader = new SqlServerTableTypeIndexReader(typeName, schema.GetSchemaName());
                SqlServerTableTypeStatisticReader statisticReader = new SqlServerTableTypeStatisticReader(typeName, schema.GetSchemaName());

                // Columns, constraints, indexes and statistics hang under the table type reader,
                // and the subscription reader hangs under the constraint reader, giving a
                // three-level chain from the schema.
                tableTypeReader.SetParent(schema.Name);
                columnReader.SetParent(tableTypeReader.Name);
                constraintReader.SetParent(tableTypeReader.Name);
                constraintSubscriptionReader.SetParent(constraintReader.Name);
                indexReader.SetParent(tableTypeReader.Name);
                statisticReader.SetParent(tableTypeReader.Name);

                // Readers are added parent before child, in the same order as the links set above.
                context.AddReader(tableTypeReader);
                context.AddReader(columnReader);
                context.AddReader(constraintReader);
                context.AddReader(constraintSubscriptionReader);
                context.AddReader(indexReader);
                context.AddReader(statisticReader);

                // The index column reader is linked to the schema rather than to the index reader,
                // and it is added on Azure as well.
                SqlServerTableTypeIndexColumnReader indexColumnReader = new SqlServerTableTypeIndexColumnReader(typeName, schema.GetSchemaName());
                indexColumnReader.SetParent(schema.Name);
                context.AddReader(indexColumnReader);

                // The simple, dependency and relation readers are added only off Azure; no version
                // check is needed beyond the 10000000 already required for this branch.
                if (!IsSqlAzure(context))
                {
                    SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(DbObjectType.UserTableType, typeName, schema.GetSchemaName());
                    simpleReader.SetParent(schema.Name);
                    context.AddReader(simpleReader);

                    SqlServerTableDependenciesReader dependenciesReader = new SqlServerTableDependenciesReader(DbObjectType.UserTableType, typeName, schema.GetSchemaName());
                    dependenciesReader.SetParent(schema.Name);
                    context.AddReader(dependenciesReader);

                    SqlServerTableRelationReader relationsReader = new SqlServerTableRelationReader(DbObjectType.UserTableType, typeName, schema.GetSchemaName());
                    relationsReader.SetParent(schema.Name);
                    context.AddReader(relationsReader);
                }
            }
            else
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, type));
            }
        }

        /// <summary>
        /// User and role kinds each get a reader under the database, and roles also get a member
        /// reader under the role. Off Azure and at 9000000 or more, a principal dependencies reader
        /// is added under the user or role reader. Any other kind throws NotSupportedException.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddPrincipalReaders(IServerReaderContext context, SqlServerDatabaseReader database, string principalName, DbObjectType type)
        {
            if (DbObjectType.User == type)
            {
                // For a user, the dependencies reader added below names the user reader as its
                // parent.
                SqlServerUserReader user = new SqlServerUserReader(principalName);
                user.SetParent(database.Name);
                context.AddReader(user);

                if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
                {
                    SqlServerPrincipalDependenciesReader dependencies = new SqlServerPrincipalDependenciesReader(principalName);
                    dependencies.SetParent(user.Name);
                    context.AddReader(dependencies);
                }
            }
            else if ((DbObjectType.ApplicationRole | DbObjectType.DatabaseRole).Contains(type))
            {
                // Both role kinds share one reader type, built from the principal name alone.
                SqlServerRoleReader role = new SqlServerRoleReader(principalName);
                role.SetParent(database.Name);

                SqlServerRoleMemberReader roleMembers = new SqlServerRoleMemberReader(false, principalName);
                roleMembers.SetParent(role.Name);

                // The role and its member reader are linked first and then added, the role first.
                context.AddReader(role);
                context.AddReader(roleMembers);

                if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
                {
                    SqlServerPrincipalDependenciesReader dependencies = new SqlServerPrincipalDependenciesReader(principalName);
                    dependencies.SetParent(role.Name);
                    context.AddReader(dependencies);
                }
            }
            else
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, type));
            }
        }

        /// <summary>
        /// Throws on Azure before adding anything. Otherwise adds the message type reader under the
        /// database and, at 9000000 or more, a dependencies reader that is also linked to the
        /// database rather than to the message type reader.
        /// </summary>
        private void AddMessageTypeReaders(IServerReaderContext context, SqlServerDatabaseReader database, string messageType)
        {
            if (IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.MessageType));
            }

            SqlServerMessageTypeReader messageTypeReader = new SqlServerMessageTypeReader(messageType);
            messageTypeReader.SetParent(database.Name);
            context.AddReader(messageTypeReader);

            if (context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerMessageTypeDependenciesReader messageTypeDependenciesReader = new SqlServerMessageTypeDependenciesReader(messageType);
                messageTypeDependenciesReader.SetParent(database.Name);
                context.AddReader(messageTypeDependenciesReader);
            }
        }

        /// <summary>
        /// Throws on Azure before adding anything. The contract reader goes under the database and
        /// the message type usage reader under the contract reader; both links are set before
        /// either reader is added, and the contract reader is added first. At 9000000 or more, a
        /// dependencies reader is added under the database.
        /// </summary>
        private void AddContractReaders(IServerReaderContext context, SqlServerDatabaseReader database, string contractName)
        {
            if (IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.Contract));
            }

            SqlServerContractReader contract = new SqlServerContractReader(contractName);
            SqlServerMessageTypeUsageReader messageTypeUsage = new SqlServerMessageTypeUsageReader(contractName);

            messageTypeUsage.SetParent(contract.Name);
            contract.SetParent(database.Name);

            context.AddReader(contract);
            context.AddReader(messageTypeUsage);

            if (context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerContractDependenciesReader contractDependencies = new SqlServerContractDependenciesReader(contractName);
                contractDependencies.SetParent(database.Name);
                context.AddReader(contractDependencies);
            }
        }

        /// <summary>
        /// Throws on Azure before adding anything. The service reader goes under the database and
        /// the contract usage reader under the service reader. At 9000000 or more, a dependencies
        /// reader is added under the database.
        /// </summary>
        private void AddServiceReaders(IServerReaderContext context, SqlServerDatabaseReader database, string serviceName)
        {
            if (IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.Service));
            }

            SqlServerServiceReader service = new SqlServerServiceReader(serviceName);
            SqlServerServiceContractUsageReader serviceContractUsage = new SqlServerServiceContractUsageReader(serviceName);

            service.SetParent(database.Name);
            serviceContractUsage.SetParent(service.Name);

            context.AddReader(service);
            context.AddReader(serviceContractUsage);

            if (context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerServiceDependenciesReader serviceDependencies = new SqlServerServiceDependenciesReader(serviceName);
                serviceDependencies.SetParent(database.Name);
                context.AddReader(serviceDependencies);
            }
        }

        /// <summary>
        /// Throws on Azure before adding anything. Otherwise adds the route reader under the
        /// database and, at 9000000 or more, a dependencies reader that is also linked to the
        /// database.
        /// </summary>
        private void AddRouteReaders(IServerReaderContext context, SqlServerDatabaseReader database, string routeName)
        {
            if (IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.Route));
            }

            SqlServerRouteReader SqlServerRouteReader = new SqlServerRouteReader(routeName);
            SqlServerRouteReader.SetParent(database.Name);
            context.AddReader(SqlServerRouteReader);

            if (context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerRouteDependenciesReader SqlServerRouteDependenciesReader = new SqlServerRouteDependenciesReader(routeName);
                SqlServerRouteDependenciesReader.SetParent(database.Name);
                context.AddReader(SqlServerRouteDependenciesReader);
            }
        }

        /// <summary>
        /// Throws on Azure before adding anything. Otherwise adds the remote service binding reader
        /// under the database and, at 9000000 or more, a dependencies reader linked to the
        /// database.
        /// </summary>
        private void AddRemoteServiceBindingReaders(IServerReaderContext context, SqlServerDatabaseReader database, string remoteServiceName)
        {
            if (IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.RemoteServiceBinding));
            }

            SqlServerRemoteServiceBindingReader remoteServiceBinding = new SqlServerRemoteServiceBindingReader(remoteServiceName);
            remoteServiceBinding.SetParent(database.Name);
            context.AddReader(remoteServiceBinding);

            if (context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerRemoteServiceBindingDependenciesReader remoteServiceBindingDependencies = new SqlServerRemoteServiceBindingDependenciesReader(remoteServiceName);
                remoteServiceBindingDependencies.SetParent(database.Name);
                context.AddReader(remoteServiceBindingDependencies);
            }
        }

        /// <summary>
        /// Throws on Azure or below 10000000, so 9000000 raises NotSupportedException here.
        /// Otherwise adds a single broker priority reader for the given name under the database.
        /// </summary>
        private void AddBrokerPriorityReaders(IServerReaderContext context, SqlServerDatabaseReader database, string priorityName)
        {
            if (IsSqlAzure(context) || context.ServerInfo.ServerVersionNumber < 10000000)
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.BrokerPriority));
            }

            SqlServerBrokerPriorityReader brokerPriority = new SqlServerBrokerPriorityReader(priorityName);
            brokerPriority.SetParent(database.Name);
            context.AddReader(brokerPriority);
        }

        /// <summary>
        /// Only the version is checked: below 13000000 the method throws. Azure is not tested here,
        /// so an Azure server at 13000000 or more gets the reader.
        /// </summary>
        private void AddColumnMasterKeyReaders(IServerReaderContext context, SqlServerDatabaseReader database)
        {
            if (context.ServerInfo.ServerVersionNumber < 13000000)
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.ColumnMasterKey));
            }

            SqlServerColumnMasterKeyReader reader = new SqlServerColumnMasterKeyReader();
            reader.SetParent(database.Name);
            context.AddReader(reader);
        }

        /// <summary>
        /// No version or Azure checks apply. The queue reader and the queue trigger reader both
        /// take the queue and schema names and are both linked to the schema.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddQueueReaders(IServerReaderContext context, SqlServerSchemaReader schema, string queueName)
        {
            SqlServerQueueReader queueReader = new SqlServerQueueReader(queueName, schema.GetSchemaName());
            queueReader.SetParent(schema.Name);
            context.AddReader(queueReader);

            SqlServerQueueTriggerReader queueTriggerReader = new SqlServerQueueTriggerReader(queueName, schema.GetSchemaName());
            queueTriggerReader.SetParent(schema.Name);
            context.AddReader(queueTriggerReader);
        }

        /// <summary>
        /// The synonym reader is added on every server; the simple reader is added only off Azure
        /// at 9000000 or more, under the schema.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddSynonymReaders(IServerReaderContext context, SqlServerSchemaReader schema, string synonymName)
        {
            SqlServerSynonymReader synonymReader = new SqlServerSynonymReader(synonymName, schema.GetSchemaName());
            synonymReader.SetParent(schema.Name);
            context.AddReader(synonymReader);

            if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(DbObjectType.Synonym, synonymName, schema.GetSchemaName());
                simpleReader.SetParent(schema.Name);
                context.AddReader(simpleReader);
            }
        }

        /// <summary>
        /// Throws on Azure or below 11000000 before adding anything. Otherwise adds the sequence
        /// reader and a simple reader of the Sequence kind, both under the schema.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddSequenceReaders(IServerReaderContext context, SqlServerSchemaReader schema, string sequenceName)
        {
            if (IsSqlAzure(context) || context.ServerInfo.ServerVersionNumber < 11000000)
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.Sequence));
            }

            SqlServerSequenceReader sequence = new SqlServerSequenceReader(sequenceName, schema.GetSchemaName());
            sequence.SetParent(schema.Name);
            context.AddReader(sequence);

            SqlServerSimpleReader sequenceSimpleReader = new SqlServerSimpleReader(DbObjectType.Sequence, sequenceName, schema.GetSchemaName());
            sequenceSimpleReader.SetParent(schema.Name);
            context.AddReader(sequenceSimpleReader);
        }

        /// <summary>
        /// Builds the largest reader set in this class. Core readers are added on every server: the
        /// table reader under the schema; extended property, foreign key, change tracking, index
        /// and check constraint readers under the table; a simple reader under foreign keys; index
        /// columns under indexes; and table constraints under check constraints. Statistics need
        /// 10000000 or more, triggers need a non-Azure server, and the dependency, simple and
        /// relation group needs both.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddTableReaders(IServerReaderContext context, SqlServerSchemaReader schema, string tableName)
        {
            SqlServerTableReader tableReader = new SqlServerTableReader(tableName, schema.GetSchemaName());
            tableReader.SetParent(schema.Name);
            context.AddReader(tableReader);

            SqlServerExtendedPropertyReader extPropsReader = new SqlServerExtendedPropertyReader(DbObjectType.Table, tableName, schema.GetSchemaName());
            extPropsReader.SetParent(tableReader.Name);
            context.AddReader(extPropsReader);

            SqlServerForeignKeyReader foreignKeyReader = new SqlServerForeignKeyReader(tableName, schema.GetSchemaName());
            foreignKeyReader.SetParent(tableReader.Name);
            context.AddReader(foreignKeyReader);

            // This simple reader names the foreign key reader as its parent, not the table reader.
            SqlServerTableSimpleReader foreignKeySimpleReader = new SqlServerTableSimpleReader(DbObjectType.Table, tableName, schema.GetSchemaName());
            foreignKeySimpleReader.SetParent(foreignKeyReader.Name);
            context.AddReader(foreignKeySimpleReader);

            SqlServerTableIndexChangeTrackReader indexChangeTrackReader = new SqlServerTableIndexChangeTrackReader(DbObjectType.Table, tableName, schema.GetSchemaName());
            indexChangeTrackReader.SetParent(tableReader.Name);
            context.AddReader(indexChangeTrackReader);

            SqlServerTableChangeTrackingReader indexChangeSimpleReader = new SqlServerTableChangeTrackingReader(DbObjectType.Table, tableName, schema.GetSchemaName());
            indexChangeSimpleReader.SetParent(tableReader.Name);
            context.AddReader(indexChangeSimpleReader);

            SqlServerTableIndexReader indexReader = new SqlServerTableIndexReader(DbObjectType.Table, tableName, schema.GetSchemaName());
            indexReader.SetParent(tableReader.Name);
            context.AddReader(indexReader);

            // Index columns form a second level below the table, through the index reader.
            SqlServerIndexColumnReader indexColumnReader = new SqlServerIndexColumnReader(DbObjectType.Table, tableName, schema.GetSchemaName());
            indexColumnReader.SetParent(indexReader.Name);
            context.AddReader(indexColumnReader);

            SqlServerTableCheckConstraintReader tableCheckConstraintReader = new SqlServerTableCheckConstraintReader(tableName, schema.GetSchemaName());
            tableCheckConstraintReader.SetParent(tableReader.Name);
            context.AddReader(tableCheckConstraintReader);

            // Table constraints are linked to the check constraint reader, which must therefore be
            // built first so that its Name is available.
            SqlServerTableConstraintReader tableConstraintReader = new SqlServerTableConstraintReader(tableName, schema.GetSchemaName());
            tableConstraintReader.SetParent(tableCheckConstraintReader.Name);
            context.AddReader(tableConstraintReader);

            // Example: at 9000000 the table gets no statistics reader but, off Azure, still gets
            // the whole dependency group below; at 10000000 it gets both.
            if (context.ServerInfo.ServerVersionNumber >= 10000000)
            {
                SqlServerTableStatisticReader tableStatisticReader = new SqlServerTableStatisticReader(DbObjectType.Table, tableName, schema.GetSchemaName());
                tableStatisticReader.SetParent(foreignKeyReader.Name);
                context.AddReader(tableStatisticReader);
            }

            // Trigger readers are skipped entirely on Azure, and the trigger simple reader is
            // chained under the table trigger reader.
            if (!IsSqlAzure(context))
            {
                SqlServerTableTriggerReader tableTriggerReader = new SqlServerTableTriggerReader(DbObjectType.Table, tableName, schema.GetSchemaName());
                tableTriggerReader.SetParent(tableReader.Name);
                context.AddReader(tableTriggerReader);

                SqlServerTableTriggerSimpleReader tableTriggerSimpleReader = new SqlServerTableTriggerSimpleReader(DbObjectType.Table, tableName, schema.GetSchemaName());
                tableTriggerSimpleReader.SetParent(tableTriggerReader.Name);
                context.AddReader(tableTriggerSimpleReader);

                // These four readers are linked to the schema, not the table, and need 9000000 or
                // more in addition to a non-Azure server.
                if (context.ServerInfo.ServerVersionNumber >= 9000000)
                {
                    SqlServerDependenciesReader dependenciesReader = new SqlServerDependenciesReader(DbObjectType.Table, tableName, schema.GetSchemaName());
                    dependenciesReader.SetParent(schema.Name);
                    context.AddReader(dependenciesReader);

                    SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(DbObjectType.Table, tableName, schema.GetSchemaName());
                    simpleReader.SetParent(schema.Name);
                    context.AddReader(simpleReader);

                    SqlServerTableDependenciesReader tableDependenciesReader = new SqlServerTableDependenciesReader(DbObjectType.Table, tableName, schema.GetSchemaName());
                    tableDependenciesReader.SetParent(schema.Name);
                    context.AddReader(tableDependenciesReader);

                    SqlServerTableRelationReader SqlServerTableRelationReader = new SqlServerTableRelationReader(DbObjectType.Table, tableName, schema.GetSchemaName());
                    SqlServerTableRelationReader.SetParent(schema.Name);
                    context.AddReader(SqlServerTableRelationReader);
                }
            }
        }

        /// <summary>
        /// Follows AddTableReaders for views, with the View kind. The view, extended property,
        /// index and view column readers go under the view; index columns go under the index
        /// reader, and the simple reader goes under the view column reader. There are no foreign
        /// key, constraint or statistics readers. Triggers need a non-Azure server, and the simple,
        /// dependency and relation readers also need 9000000 or more.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddViewReaders(IServerReaderContext context, SqlServerSchemaReader schema, string viewName)
        {
            SqlServerViewReader viewReader = new SqlServerViewReader(viewName, schema.GetSchemaName());
            viewReader.SetParent(schema.Name);
            context.AddReader(viewReader);

            SqlServerExtendedPropertyReader extendedPropertyReader = new SqlServerExtendedPropertyReader(DbObjectType.View, viewName, schema.GetSchemaName());
            extendedPropertyReader.SetParent(viewReader.Name);
            context.AddReader(extendedPropertyReader);

            SqlServerTableIndexReader tableIndexReader = new SqlServerTableIndexReader(DbObjectType.View, viewName, schema.GetSchemaName());
            tableIndexReader.SetParent(viewReader.Name);
            context.AddReader(tableIndexReader);

            SqlServerIndexColumnReader SqlServerIndexColumnReader = new SqlServerIndexColumnReader(DbObjectType.View, viewName, schema.GetSchemaName());
            SqlServerIndexColumnReader.SetParent(tableIndexReader.Name);
            context.AddReader(SqlServerIndexColumnReader);

            SqlServerViewColumnReader viewColumnReader = new SqlServerViewColumnReader(viewName, schema.GetSchemaName());
            viewColumnReader.SetParent(viewReader.Name);
            context.AddReader(viewColumnReader);

            // Here the table simple reader hangs under the view column reader, while in
            // AddTableReaders it hangs under the foreign key reader.
            SqlServerTableSimpleReader tableSimpleReader = new SqlServerTableSimpleReader(DbObjectType.View, viewName, schema.GetSchemaName());
            tableSimpleReader.SetParent(viewColumnReader.Name);
            context.AddReader(tableSimpleReader);

            if (!IsSqlAzure(context))
            {
                SqlServerTableTriggerReader tableTriggerReader = new SqlServerTableTriggerReader(DbObjectType.View, viewName, schema.GetSchemaName());
                tableTriggerReader.SetParent(viewReader.Name);
                context.AddReader(tableTriggerReader);

                SqlServerTableTriggerSimpleReader tableTriggerSimpleReader = new SqlServerTableTriggerSimpleReader(DbObjectType.View, viewName, schema.GetSchemaName());
                tableTriggerSimpleReader.SetParent(tableTriggerReader.Name);
                context.AddReader(tableTriggerSimpleReader);

                if (context.ServerInfo.ServerVersionNumber >= 9000000)
                {
                    SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(DbObjectType.View, viewName, schema.GetSchemaName());
                    simpleReader.SetParent(schema.Name);
                    context.AddReader(simpleReader);

                    SqlServerDependenciesReader dependenciesReader = new SqlServerDependenciesReader(DbObjectType.View, viewName, schema.GetSchemaName());
                    dependenciesReader.SetParent(schema.Name);
                    context.AddReader(dependenciesReader);

                    SqlServerTableRelationReader relationReader = new SqlServerTableRelationReader(DbObjectType.View, viewName, schema.GetSchemaName());
                    relationReader.SetParent(schema.Name);
                    context.AddReader(relationReader);
                }
            }
        }

        /// <summary>
        /// Throws below 9000000 or on Azure before adding anything. Otherwise the certificate
        /// reader and the certificate user reader are both linked directly to the database.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddCertificateReaders(IServerReaderContext context, SqlServerDatabaseReader database, string certificateName)
        {
            if (context.ServerInfo.ServerVersionNumber < 9000000 || IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.Certificate));
            }

            SqlServerCertificateReader SqlServerCertificateReader = new SqlServerCertificateReader(certificateName);
            SqlServerCertificateReader.SetParent(database.Name);
            context.AddReader(SqlServerCertificateReader);

            SqlServerCertificateUserReader certificateUser = new SqlServerCertificateUserReader(certificateName);
            certificateUser.SetParent(database.Name);
            context.AddReader(certificateUser);
        }

        /// <summary>
        /// Every function gets a function reader with a parameter reader under it. Table-valued
        /// functions also get extended property, column, index change tracking and change tracking
        /// readers under the function, plus a simple reader under the column reader. Off Azure at
        /// 9000000 or more, three more readers are added under the schema.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddFunctionReaders(IServerReaderContext context, SqlServerSchemaReader schema, string funcName, DbObjectType type)
        {
            SqlServerFunctionReader functionReader = new SqlServerFunctionReader(funcName, schema.GetSchemaName());
            functionReader.SetParent(schema.Name);

            SqlServerFunctionParameterReader functionParameterReader = new SqlServerFunctionParameterReader(funcName, schema.GetSchemaName());
            functionParameterReader.SetParent(functionReader.Name);

            context.AddReader(functionReader);
            context.AddReader(functionParameterReader);

            // Only an exact TableValuedFunction match adds these readers; every other kind in the
            // Functions set gets just the function and parameter readers.
            if (type == DbObjectType.TableValuedFunction)
            {
                SqlServerExtendedPropertyReader functionSubReader = new SqlServerExtendedPropertyReader(DbObjectType.TableValuedFunction, funcName, schema.GetSchemaName());
                functionSubReader.SetParent(functionReader.Name);

                SqlServerFunctionColumnReader functionColumnReader = new SqlServerFunctionColumnReader(funcName, schema.GetSchemaName());
                functionColumnReader.SetParent(functionReader.Name);

                SqlServerTableSimpleReader functionConstraintReader = new SqlServerTableSimpleReader(DbObjectType.TableValuedFunction, funcName, schema.GetSchemaName());
                functionConstraintReader.SetParent(functionColumnReader.Name);

                SqlServerTableIndexChangeTrackReader functionEventDependenciesReader = new SqlServerTableIndexChangeTrackReader(DbObjectType.TableValuedFunction, funcName, schema.GetSchemaName());
                functionEventDependenciesReader.SetParent(functionReader.Name);

                SqlServerTableChangeTrackingReader functionIndexReader = new SqlServerTableChangeTrackingReader(DbObjectType.TableValuedFunction, funcName, schema.GetSchemaName());
                functionIndexReader.SetParent(functionReader.Name);

                // These five readers are added after the function reader, which every one of them
                // reaches through its parent chain.
                context.AddReader(functionSubReader);
                context.AddReader(functionColumnReader);
                context.AddReader(functionConstraintReader);
                context.AddReader(functionEventDependenciesReader);
                context.AddReader(functionIndexReader);
            }
            if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                // The simple reader receives Function for any kind other than TableValuedFunction;
                // for example, a scalar function kind is passed on as Function.
                SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(
                    type != DbObjectType.TableValuedFunction ? DbObjectType.Function : DbObjectType.TableValuedFunction, funcName, schema.GetSchemaName());
                simpleReader.SetParent(schema.Name);
                context.AddReader(simpleReader);

                // The dependency and relation readers are given TableValuedFunction whatever the
                // function's kind.
                SqlServerTableDependenciesReader dependenciesReader = new SqlServerTableDependenciesReader(DbObjectType.TableValuedFunction, funcName, schema.GetSchemaName());
                dependenciesReader.SetParent(schema.Name);
                context.AddReader(dependenciesReader);

                SqlServerTableRelationReader relationReader = new SqlServerTableRelationReader(DbObjectType.TableValuedFunction, funcName, schema.GetSchemaName());
                relationReader.SetParent(schema.Name);
                context.AddReader(relationReader);
            }
        }

        /// <summary>
        /// The procedure, parameter, result set and event dependency readers are added on every
        /// server, with the last three linked to the procedure reader. Off Azure at 9000000 or
        /// more, a simple reader and a dependencies reader are added under the schema.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddProcedureReaders(IServerReaderContext context, SqlServerSchemaReader schema, string procName)
        {
            SqlServerProcedureReader procedureReader = new SqlServerProcedureReader(procName, schema.GetSchemaName());
            procedureReader.SetParent(schema.Name);
            context.AddReader(procedureReader);

            SqlServerProcedureParameterReader procedureParameterReader = new SqlServerProcedureParameterReader(procName, schema.GetSchemaName());
            procedureParameterReader.SetParent(procedureReader.Name);
            context.AddReader(procedureParameterReader);

            SqlServerProcedureResultSetReader procedureResultSetReader = new SqlServerProcedureResultSetReader(procName, schema.GetSchemaName());
            procedureResultSetReader.SetParent(procedureReader.Name);
            context.AddReader(procedureResultSetReader);

            SqlServerProcedureEventDependenciesReader procEventDepsReader = new SqlServerProcedureEventDependenciesReader(procName, schema.GetSchemaName());
            procEventDepsReader.SetParent(procedureReader.Name);
            context.AddReader(procEventDepsReader);

            if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(DbObjectType.Procedure, procName, schema.GetSchemaName());
                simpleReader.SetParent(schema.Name);
                context.AddReader(simpleReader);

                SqlServerProcedureDependenciesReader dependenciesReader = new SqlServerProcedureDependenciesReader(procName, schema.GetSchemaName());
                dependenciesReader.SetParent(schema.Name);
                context.AddReader(dependenciesReader);
            }
        }

        /// <summary>
        /// Used for a trigger named directly under a database. The trigger and trigger event
        /// readers are added with no Azure check; at 9000000 or more a dependencies reader is added
        /// under the database.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddDatabaseTriggerReaders(IServerReaderContext context, SqlServerDatabaseReader database, string triggerName)
        {
            SqlServerDatabaseTriggerReader triggerReader = new SqlServerDatabaseTriggerReader(triggerName);
            triggerReader.SetParent(database.Name);
            context.AddReader(triggerReader);

            SqlServerDatabaseTriggerEventReader triggerEventReader = new SqlServerDatabaseTriggerEventReader(triggerName);
            triggerEventReader.SetParent(triggerReader.Name);
            context.AddReader(triggerEventReader);

            if (context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerDatabaseTriggerDependenciesReader dependenciesReader = new SqlServerDatabaseTriggerDependenciesReader(triggerName);
                dependenciesReader.SetParent(database.Name);
                context.AddReader(dependenciesReader);
            }
        }

        /// <summary>
        /// Used for a trigger named inside a schema. The trigger and event readers take both names,
        /// and the event reader hangs under the trigger reader.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddSchemaTriggerReaders(IServerReaderContext context, SqlServerSchemaReader schema, string triggerName)
        {
            SqlServerTriggerReader triggerReader = new SqlServerTriggerReader(triggerName, schema.GetSchemaName());
            triggerReader.SetParent(schema.Name);
            context.AddReader(triggerReader);

            SqlServerTriggerEventReader triggerEventReader = new SqlServerTriggerEventReader(triggerName, schema.GetSchemaName());
            triggerEventReader.SetParent(triggerReader.Name);
            context.AddReader(triggerEventReader);

            if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                // The simple reader is given Schema combined with Trigger as its kind, rather than
                // plain Trigger.
                SqlServerSimpleReader schemaTriggerReader = new SqlServerSimpleReader(DbObjectType.Schema | DbObjectType.Trigger, triggerName, schema.GetSchemaName());
                schemaTriggerReader.SetParent(schema.Name);
                context.AddReader(schemaTriggerReader);
            }
        }

        /// <summary>
        /// The rule reader is added on every server; a simple reader of the Rule kind follows only
        /// off Azure at 9000000 or more.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddRuleReaders(IServerReaderContext context, SqlServerSchemaReader schema, string ruleName)
        {
            SqlServerRuleReader ruleReader = new SqlServerRuleReader(ruleName, schema.GetSchemaName());
            ruleReader.SetParent(schema.Name);
            context.AddReader(ruleReader);

            if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(DbObjectType.Rule, ruleName, schema.GetSchemaName());
                simpleReader.SetParent(schema.Name);
                context.AddReader(simpleReader);
            }
        }

        /// <summary>
        /// The default reader is added on every server; a simple reader of the Default kind follows
        /// only off Azure at 9000000 or more.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddDefaultReaders(IServerReaderContext context, SqlServerSchemaReader schema, string dfltName)
        {
            SqlServerDefaultReader defaultReader = new SqlServerDefaultReader(dfltName, schema.GetSchemaName());
            defaultReader.SetParent(schema.Name);
            context.AddReader(defaultReader);

            if (!IsSqlAzure(context) && context.ServerInfo.ServerVersionNumber >= 9000000)
            {
                SqlServerSimpleReader simpleReader = new SqlServerSimpleReader(DbObjectType.Default, dfltName, schema.GetSchemaName());
                simpleReader.SetParent(schema.Name);
                context.AddReader(simpleReader);
            }
        }

        /// <summary>
        /// Throws on Azure before adding anything; otherwise adds a single catalog reader under the
        /// database, with no version check.
        /// </summary>
        private void AddFulltextCatalogReaders(IServerReaderContext context, SqlServerDatabaseReader database, string catalogName)
        {
            if (IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.FulltextCatalog));
            }

            SqlServerFulltextCatalogReader reader = new SqlServerFulltextCatalogReader(catalogName);
            reader.SetParent(database.Name);
            context.AddReader(reader);
        }

        /// <summary>
        /// Throws on Azure. Below 10000000 nothing is added and no exception is raised, so the
        /// request yields only the database reader. At 10000000 or more, a fulltext index reader is
        /// added under the database and a subscription reader under that index reader, both built
        /// from the stoplist name.
        /// </summary>
        private void AddFulltextStoplistReaders(IServerReaderContext context, SqlServerDatabaseReader database, string stoplistName)
        {
            if (IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.FulltextStoplist));
            }

            if (context.ServerInfo.ServerVersionNumber >= 10000000)
            {
                SqlServerFulltextIndexReader reader = new SqlServerFulltextIndexReader(stoplistName);
                reader.SetParent(database.Name);
                context.AddReader(reader);

                SqlServerFulltextIndexSubscriptionReader subscriptionReader = new SqlServerFulltextIndexSubscriptionReader(stoplistName);
                subscriptionReader.SetParent(reader.Name);
                context.AddReader(subscriptionReader);
            }
        }

        /// <summary>
        /// Throws on Azure or below 9000000. A partition function gets partition and partition
        /// function readers under the database, with a subscription reader under the partition
        /// reader. A partition scheme gets scheme and scheme column readers under the database,
        /// with a subscription reader under the scheme reader.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddPartitionReaders(IServerReaderContext context, SqlServerDatabaseReader database, string partitionName, DbObjectType type)
        {
            if (IsSqlAzure(context) || context.ServerInfo.ServerVersionNumber < 9000000)
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, type));
            }

            if (type == DbObjectType.PartitionFunction)
            {
                SqlServerPartitionReader partitionReader = new SqlServerPartitionReader(partitionName);
                partitionReader.SetParent(database.Name);
                context.AddReader(partitionReader);

                // The subscription reader is chained to the partition reader, which was added just
                // before it.
                SqlServerPartitionSubscriptionReader partitionSubscriptionReader = new SqlServerPartitionSubscriptionReader(partitionName);
                partitionSubscriptionReader.SetParent(partitionReader.Name);
                context.AddReader(partitionSubscriptionReader);

                SqlServerPartitionFunctionReader partitionFunctionReader = new SqlServerPartitionFunctionReader(partitionName);
                partitionFunctionReader.SetParent(database.Name);
                context.AddReader(partitionFunctionReader);
            }
            else if (type == DbObjectType.PartitionScheme)
            {
                SqlServerPartitionSchemeReader partitionSchemeReader = new SqlServerPartitionSchemeReader(partitionName);
                partitionSchemeReader.SetParent(database.Name);
                context.AddReader(partitionSchemeReader);

                // As on the function side, the subscription reader is chained to the scheme
                // reader, while the column reader goes directly under the database.
                SqlServerPartitionSchemeSubscriptionReader partitionSchemeSubscriptionReader = new SqlServerPartitionSchemeSubscriptionReader(partitionName);
                partitionSchemeSubscriptionReader.SetParent(partitionSchemeReader.Name);
                context.AddReader(partitionSchemeSubscriptionReader);

                SqlServerPartitionSchemeColumnReader partitionSchemeColumnReader = new SqlServerPartitionSchemeColumnReader(partitionName);
                partitionSchemeColumnReader.SetParent(database.Name);
                context.AddReader(partitionSchemeColumnReader);
            }
            else
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, type));
            }
        }

        /// <summary>
        /// Throws below 9000000 or on Azure before adding anything. Otherwise the collection,
        /// namespace and simple readers are each linked to the schema, and all three are built from
        /// the collection and schema names.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Dispatcher")]
        private void AddXmlSchemaCollectionReaders(IServerReaderContext context, SqlServerSchemaReader schema, string collectionName)
        {
            if (context.ServerInfo.ServerVersionNumber < 9000000 || IsSqlAzure(context))
            {
                throw new NotSupportedException(string.Format(MsZalbeLiaSR.ObjectToOpenNotSupport, DbObjectType.XmlSchemaCollection));
            }

            SqlServerXmlSchemaCollectionReader xmlSchemaCollection = new SqlServerXmlSchemaCollectionReader(collectionName, schema.GetSchemaName());
            xmlSchemaCollection.SetParent(schema.Name);
            context.AddReader(xmlSchemaCollection);

            SqlServerXmlSchemaNamespaceReader xmlSchemaNamespace = new SqlServerXmlSchemaNamespaceReader(collectionName, schema.GetSchemaName());
            xmlSchemaNamespace.SetParent(schema.Name);
            context.AddReader(xmlSchemaNamespace);

            SqlServerSimpleReader simple = new SqlServerSimpleReader(DbObjectType.XmlSchemaCollection, collectionName, schema.GetSchemaName());
            simple.SetParent(schema.Name);
            context.AddReader(simple);
        }
    }
}
