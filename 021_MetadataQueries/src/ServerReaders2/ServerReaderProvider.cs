using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels.Describe;
using DatabaseScopedConfigs;
using QueryStoreSettings;
using EventNotifications;
using EventNotificationEvents;
using TableTypesQueries;
using SqlServer.TableTypeColumns;
using TableTypeIndexesQueries;
using SqlServerIndexes;
using SqlServer.TableTypeConstraints;
using TableTypeDefaultsQueries;
using MetadataQueries.FileGroups;
using DatabaseFiles;
using DatabaseUsersQueries;
using ServiceModelQueries;
using ServiceContractUsageQueries;
using MessageTypeExtendedProperties;
using ServiceContractExtendedProperties;
using QueueExtendedProperties;
using ServiceExtendedProperties;
using RouteExtendedProperties;
using RemoteServiceBindingExtendedProperties;
using EventNotificationExtendedProperties;
using SignatureQueries;
using MetadataQueries.Synonyms;
using SqlServer.TableListing;
using MetadataQueries.TableIndexes;
using DefaultConstraints;
using MetadataQueries.Statistics;
using MetadataQueries.StatisticsColumns;
using ForeignKeys;
using ForeignKeyColumns;
using SpatialIndexQueries;
using FullTextIndexes;
using FullTextIndexColumns;
using ViewReaders;
using ViewIndexesQueries;
using SqlServerRoutines;
using FunctionParameters;
using FunctionIndexConstraints;
using DmlTriggers;
using TriggerOrdersQueries;
using DdlTriggers;
using TriggerEventsQueries;
using Defaults;
using FullTextCatalogs;
using FullTextStoplists;
using FullTextStopwords;
using MetadataQueries.SymmetricKeys;
using MetadataQueries.SymmetricKeyMechanisms;
using XmlCollectionReaders;
using ExtendedPropertyTriggers;
using XmlSchemaCollectionReaders;
using SqlServer.TableTypeExtendedProperties;
using DatabaseRoles;
using DatabaseReader = SqlServerDatabases.DatabaseListQuery;
using XXgxZm6ldSEnBmpXA2;
using dso5ZMaW014AXafKBQ;

namespace ServerReaders2
{
	internal class ServerReaderProvider : IServerReaderProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDbObjectModel GetServerModel(ILocation loc)
		{
			SqlServerModel model = new SqlServerModel(loc);
			// The server model starts with an empty name rather than a name taken from the
			// location.
			model.Name = string.Empty;
			return model;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PrepareReaders(IDataConnectionSupport dcs, IServerReaderContext sourceContext)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FillReaders(IServerReaderContext sourceContext)
		{
			// Only a server parent adds readers. Any other parent type falls through the check
			// and leaves the context without readers.
			if (sourceContext.Parent.Type == DbObjectType.Server)
			{
					FillServerReaders(sourceContext);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool IsSqlAzureServer(IServerReaderContext sourceContext)
		{
			// The property value is unboxed with a direct cast, so this throws if "IsSqlAzure" is
			// missing or holds anything other than a boolean. It is queried again in almost every
			// Add method, so each call repeats the lookup.
			return (bool)sourceContext.ServerInfo.GetProperty("IsSqlAzure");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void FillServerReaders(IServerReaderContext sourceContext)
		{
			DatabaseReader databaseSysReader;
			NamedObjectReader serverOptions;
			// Logins are read only from a server that is not cloud-hosted. On the cloud-hosted
			// edition no logins reader is added at all.
			if (!IsSqlAzureServer(sourceContext))
			{
				LoginsReader loginsReader = new LoginsReader();
				sourceContext.AddReader(loginsReader);
			}
			databaseSysReader = new DatabaseReader();
			serverOptions = new NamedObjectReader();
			// Every reader that depends on serverOptions also depends, through this link, on
			// databaseSysReader. serverOptions is the second root of the dependency tree built
			// below.
			serverOptions.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(databaseSysReader);
			sourceContext.AddReader(serverOptions);
			AddDatabaseScopedConfigReaders(sourceContext, databaseSysReader);
			AddServerTriggerReaders(sourceContext, databaseSysReader);
			AddLinkedServerReaders(sourceContext, databaseSysReader);
			// Called twice, once with true and once with false, so two event-notification readers
			// and two event readers are registered. Each pair differs only in the flag passed to
			// its constructors.
			AddLoginReaders(sourceContext, databaseSysReader, true);
			AddLoginReaders(sourceContext, databaseSysReader, false);
			AddServerRoleReaders(sourceContext, databaseSysReader);
			AddServerPermissionReaders(sourceContext, serverOptions);
			AddServerAuditReaders(sourceContext, serverOptions);
			AddTableReaders(sourceContext, serverOptions);
			AddViewReaders(sourceContext, serverOptions);
			AddFunctionReaders(sourceContext, serverOptions);
			AddDatabaseUserReaders(sourceContext, serverOptions);
			AddServiceBrokerReaders(sourceContext, databaseSysReader);
			AddAvailabilityReaders(sourceContext, databaseSysReader, serverOptions);
			AddAssemblyReaders(sourceContext, serverOptions);
			AddResourceGovernorClassifierReaders(sourceContext, serverOptions);
			AddFullTextReaders(sourceContext, databaseSysReader, serverOptions);
			AddSearchPropertyReaders(sourceContext, serverOptions);
			AddExternalLanguageReaders(sourceContext, databaseSysReader);
			AddSymmetricKeyReaders(sourceContext, databaseSysReader);
			AddSystemTriggerReaders(sourceContext, databaseSysReader);
			AddSpatialIndexReaders(sourceContext, databaseSysReader);
			AddResourceGovernorReaders(sourceContext, databaseSysReader);
			AddPartitionReaders(sourceContext, databaseSysReader);
			AddExternalDataReaders(sourceContext, databaseSysReader, serverOptions);
			AddServerPrincipalReaders(sourceContext, databaseSysReader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddDatabaseScopedConfigReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// Two conditions gate this block: the server must not be cloud-hosted, and its version
			// number must be at least 13000000. A server reporting 12999999 gets neither of these
			// readers.
			if (!IsSqlAzureServer(sourceContext) && sourceContext.ServerInfo.ServerVersionNumber >= 13000000)
			{
				DatabaseScopedConfigReader scopedConfigRep = new DatabaseScopedConfigReader();
				scopedConfigRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(scopedConfigRep);
				QueryStoreOptionsReport queryStoreRep = new QueryStoreOptionsReport();
				queryStoreRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(queryStoreRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddResourceGovernorReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// The version number must be at least 11000000, and the cloud-hosted edition is
			// excluded. The pools reader depends on the config reader, not on the database reader,
			// so it is loaded after it.
			if (!IsSqlAzureServer(sourceContext) && sourceContext.ServerInfo.ServerVersionNumber >= 11000000)
			{
#if SERVER_OBJECT_READERS
				ResourceGovernorReader configRep = new ResourceGovernorReader();
				configRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(configRep);

				ResourceGovernorPoolsReader poolsRep = new ResourceGovernorPoolsReader();
				// The dependency is on configRep, so removing configRep would leave this reader
				// with a dangling dependency name.
				poolsRep.AddDependency(configRep.Name);
				sourceContext.AddReader(poolsRep);
#endif
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddServerTriggerReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// Added on every server, including the cloud-hosted edition. The details reader below
			// hangs off this one.
#if SERVER_OBJECT_READERS
			ServerTriggersReader triggersRep = new ServerTriggersReader();
			triggersRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(triggersRep);

			ServerTriggerDetailsReader detailsRep = new ServerTriggerDetailsReader();
			detailsRep.AddDependency(triggersRep.Name);
			sourceContext.AddReader(detailsRep);
#endif
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddLoginReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader, bool configError)
		{
			// Nothing is added on the cloud-hosted edition. The events reader depends on the
			// notification reader created with the same flag.
			if (!IsSqlAzureServer(sourceContext))
			{
				EventNotificationLoader notificationRep = new EventNotificationLoader(configError);
				notificationRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(notificationRep);

				EventNotificationEventsLoader eventsRep = new EventNotificationEventsLoader(configError);
				eventsRep.AddDependency(notificationRep.Name);
				sourceContext.AddReader(eventsRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddServerAuditReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// The audits and credentials readers are added for every server version and edition.
			// Only the table-type block below is version-gated.
#if SERVER_OBJECT_READERS
			ServerAuditsReader auditsRep = new ServerAuditsReader();
			ServerCredentialsReader credentialsRep = new ServerCredentialsReader();

			auditsRep.AddDependency(serverOptions.Name);
			credentialsRep.AddDependency(serverOptions.Name);

			sourceContext.AddReader(auditsRep);
			sourceContext.AddReader(credentialsRep);
#endif

			// Table-type readers need a version number of 10000000 or more. Below that, none of
			// the six readers is created.
			if (sourceContext.ServerInfo.ServerVersionNumber >= 10000000)
			{
				TableTypes tableTypesRep = new TableTypes();
				TableTypeColumnReader tableTypeColumnsRep = new TableTypeColumnReader();
				TableTypeIndexes tableTypeIndexesRep = new TableTypeIndexes();
				// The index columns reader is constructed for UserTableType, so it reads index
				// columns of table types rather than of tables. Its dependency is the table-type
				// indexes reader, not the table-types reader.
				IndexColumnsLoader tableTypeIndexColumnsRep = new IndexColumnsLoader(DbObjectType.UserTableType);
				TableTypeCheckConstraintReader tableTypeChecksRep = new TableTypeCheckConstraintReader();
				TableTypeDefaultConstraints tableTypeDefaultsRep = new TableTypeDefaultConstraints();

				tableTypesRep.AddDependency(serverOptions.Name);
				tableTypeColumnsRep.AddDependency(tableTypesRep.Name);
				tableTypeIndexesRep.AddDependency(tableTypesRep.Name);
				tableTypeIndexColumnsRep.AddDependency(tableTypeIndexesRep.Name);
				tableTypeChecksRep.AddDependency(tableTypesRep.Name);
				tableTypeDefaultsRep.AddDependency(tableTypesRep.Name);

				// Readers are added parent first. The dependencies are declared above by name, and
				// each is already fixed before any reader is added.
				sourceContext.AddReader(tableTypesRep);
				sourceContext.AddReader(tableTypeColumnsRep);
				sourceContext.AddReader(tableTypeIndexesRep);
				sourceContext.AddReader(tableTypeIndexColumnsRep);
				sourceContext.AddReader(tableTypeChecksRep);
				sourceContext.AddReader(tableTypeDefaultsRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddServerRoleReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// File groups and database files are skipped on the cloud-hosted edition. Both depend
			// directly on the database reader, not on each other.
			if (!IsSqlAzureServer(sourceContext))
			{
				FileGroupQuery fileGroupsRep = new FileGroupQuery();
				fileGroupsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(fileGroupsRep);

				DatabaseFileLoader filesRep = new DatabaseFileLoader();
				filesRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(filesRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddLinkedServerReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// The users reader and the linked logins reader are passed on to the login mapping
			// helper. They must be created before that call because their names become its
			// dependencies.
			DatabaseUsers usersRep = new DatabaseUsers();
			usersRep.AddDependency(databaseSysReader.Name);
#if SERVER_OBJECT_READERS
			LinkedServerLoginsReader linkedLoginsRep = new LinkedServerLoginsReader();
			linkedLoginsRep.AddDependency(databaseSysReader.Name);
			// Constructed with false. Its dependency is the linked logins reader, so it loads
			// after that reader.
			LinkedServerOptionsReader linkedOptionsRep = new LinkedServerOptionsReader(false);
			linkedOptionsRep.AddDependency(linkedLoginsRep.Name);
#endif
			sourceContext.AddReader(usersRep);
#if SERVER_OBJECT_READERS
			sourceContext.AddReader(linkedLoginsRep);
			sourceContext.AddReader(linkedOptionsRep);
#endif
			// This helper returns early on the cloud-hosted edition. The three readers above are
			// still added there.
#if SERVER_OBJECT_READERS
			AddLinkedServerLoginMappingReaders(sourceContext, usersRep, linkedLoginsRep);
#else
			AddLinkedServerLoginMappingReaders(sourceContext, usersRep);
#endif
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddAvailabilityReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader, NamedObjectReader serverOptions)
		{
			// An early return, so none of the readers in this method, including those from
			// AddResourcePoolReaders, is added on the cloud-hosted edition.
			if (IsSqlAzureServer(sourceContext))
				return;

#if SERVER_OBJECT_READERS
			EndpointsReader endpointsRep = new EndpointsReader();
			endpointsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(endpointsRep);

			AvailabilityGroupsReader groupsRep = new AvailabilityGroupsReader();
			AvailabilityGroupListenersReader listenersRep = new AvailabilityGroupListenersReader();
			// The dependency is declared before groupsRep's own dependency is set. This is valid
			// because only the reader's name is used.
			listenersRep.AddDependency(groupsRep.Name);
			groupsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(groupsRep);
			sourceContext.AddReader(listenersRep);
#endif

			ServiceModelQuery serviceModelRep = new ServiceModelQuery();
			ServiceContractUsageQuery contractUsageRep = new ServiceContractUsageQuery();
			serviceModelRep.AddDependency(databaseSysReader.Name);
			contractUsageRep.AddDependency(serviceModelRep.Name);
			sourceContext.AddReader(serviceModelRep);
			sourceContext.AddReader(contractUsageRep);

#if SERVER_OBJECT_READERS
			CredentialsMappingReader credentialsMappingRep = new CredentialsMappingReader();
			credentialsMappingRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(credentialsMappingRep);

			ServerTriggerOptionsReader triggerOptionsRep = new ServerTriggerOptionsReader();
			triggerOptionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(triggerOptionsRep);

			DatabaseMirroringReader mirroringRep = new DatabaseMirroringReader();
			// Unlike its neighbours, this reader depends on serverOptions rather than on the
			// database reader.
			mirroringRep.AddDependency(serverOptions.Name);
			sourceContext.AddReader(mirroringRep);

			// The reader needs a version number of at least 10000000. Every other reader in this
			// method is added regardless of version.
			if (sourceContext.ServerInfo.ServerVersionNumber >= 10000000)
			{
				ServiceBrokerReader serviceBrokerRep = new ServiceBrokerReader();
				serviceBrokerRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(serviceBrokerRep);
			}
#endif

			// Reached only on a non-cloud server because of the early return above. The helper's
			// own edition check therefore never skips anything when called from here.
			AddResourcePoolReaders(sourceContext, databaseSysReader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddResourcePoolReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// Seven property readers, each depending only on the database reader. They are
			// independent of each other, so their add order does not matter.
			if (!IsSqlAzureServer(sourceContext))
			{
				MessageTypePropertiesQuery messageTypePropsRep = new MessageTypePropertiesQuery();
				messageTypePropsRep.AddDependency(databaseSysReader.Name);

				ServiceContractPropertiesQuery contractPropsRep = new ServiceContractPropertiesQuery();
				contractPropsRep.AddDependency(databaseSysReader.Name);

				QueuePropertiesQuery queuePropsRep = new QueuePropertiesQuery();
				queuePropsRep.AddDependency(databaseSysReader.Name);

				ServicePropertiesQuery servicePropsRep = new ServicePropertiesQuery();
				servicePropsRep.AddDependency(databaseSysReader.Name);

				RoutePropertiesQuery routePropsRep = new RoutePropertiesQuery();
				routePropsRep.AddDependency(databaseSysReader.Name);

				RemoteServiceBindingPropertiesQuery bindingPropsRep = new RemoteServiceBindingPropertiesQuery();
				bindingPropsRep.AddDependency(databaseSysReader.Name);

				EventNotificationPropertiesQuery notificationPropsRep = new EventNotificationPropertiesQuery();
				notificationPropsRep.AddDependency(databaseSysReader.Name);

				sourceContext.AddReader(messageTypePropsRep);
				sourceContext.AddReader(contractPropsRep);
				sourceContext.AddReader(queuePropsRep);
				sourceContext.AddReader(servicePropsRep);
				sourceContext.AddReader(routePropsRep);
				sourceContext.AddReader(bindingPropsRep);
				sourceContext.AddReader(notificationPropsRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddSystemTriggerReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			if (!IsSqlAzureServer(sourceContext))
			{
				// Nested gate: not cloud-hosted, and a version number of at least 9000000.
				if (sourceContext.ServerInfo.ServerVersionNumber >= 9000000)
				{
					SignatureQuery signaturesRep = new SignatureQuery();
					signaturesRep.AddDependency(databaseSysReader.Name);
					sourceContext.AddReader(signaturesRep);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddAssemblyReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// One reader, with no version or edition check.
			SynonymQuery synonymsRep = new SynonymQuery();
			synonymsRep.AddDependency(serverOptions.Name);
			sourceContext.AddReader(synonymsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddResourceGovernorClassifierReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// Same gate as AddResourceGovernorReaders: a version number of at least 11000000, and
			// not cloud-hosted. This method is public while its siblings are protected.
			if (!IsSqlAzureServer(sourceContext) && sourceContext.ServerInfo.ServerVersionNumber >= 11000000)
			{
#if SERVER_OBJECT_READERS
				ResourceGovernorClassifiersReader classifiersRep = new ResourceGovernorClassifiersReader();
				classifiersRep.AddDependency(serverOptions.Name);
				sourceContext.AddReader(classifiersRep);
#endif
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddTableReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// Root of the table subtree. Every reader below depends on it, directly or through the
			// indexes, statistics or foreign-key readers.
			TableListingReader tablesRep = new TableListingReader();
			tablesRep.AddDependency(serverOptions.Name);
			sourceContext.AddReader(tablesRep);

			DbObjectReader tableReferencesReader = new DbObjectReader(DbObjectType.Table);
			tableReferencesReader.AddDependency(tablesRep.Name);
			sourceContext.AddReader(tableReferencesReader);

			TableIndexConstraintQuery indexesRep = new TableIndexConstraintQuery();
			indexesRep.AddDependency(tablesRep.Name);
			sourceContext.AddReader(indexesRep);

			IndexColumnsLoader indexColumnsRep = new IndexColumnsLoader(DbObjectType.Table);
			indexColumnsRep.AddDependency(indexesRep.Name);
			sourceContext.AddReader(indexColumnsRep);

			// Spatial index properties need a version number of 10000000 or more. They depend on
			// the index reader, so they load after the index rows.
			if (sourceContext.ServerInfo.ServerVersionNumber >= 10000000)
			{
				SpatialIndexPropertiesQuery spatialIndexRep = new SpatialIndexPropertiesQuery(DbObjectType.Table);
				spatialIndexRep.AddDependency(indexesRep.Name);
				sourceContext.AddReader(spatialIndexRep);
			}

			// Full-text readers for tables are skipped on the cloud-hosted edition. The columns
			// reader depends on the full-text index reader.
			if (!IsSqlAzureServer(sourceContext))
			{
				FullTextIndexQuery fullTextIndexRep = new FullTextIndexQuery(DbObjectType.Table);
				fullTextIndexRep.AddDependency(tablesRep.Name);
				sourceContext.AddReader(fullTextIndexRep);
				FullTextIndexColumnLoader fullTextColumnsRep = new FullTextIndexColumnLoader(DbObjectType.Table);
				fullTextColumnsRep.AddDependency(fullTextIndexRep.Name);
				sourceContext.AddReader(fullTextColumnsRep);
			}

			// This indexes reader depends on the table listing directly, unlike indexColumnsRep,
			// which depends on indexesRep.
			TableIndexesReader tableIndexesRep = new TableIndexesReader(DbObjectType.Table);
			tableIndexesRep.AddDependency(tablesRep.Name);
			sourceContext.AddReader(tableIndexesRep);

			DefaultConstraintReader defaultsRep = new DefaultConstraintReader(DbObjectType.Table);
			defaultsRep.AddDependency(tablesRep.Name);
			sourceContext.AddReader(defaultsRep);

			StatisticsQuery statisticsRep = new StatisticsQuery(DbObjectType.Table);
			statisticsRep.AddDependency(tablesRep.Name);
			sourceContext.AddReader(statisticsRep);

			StatisticsColumnsQuery statisticsColumnsRep = new StatisticsColumnsQuery(DbObjectType.Table);
			// The statistics columns reader depends on the statistics reader, not on the table
			// listing.
			statisticsColumnsRep.AddDependency(statisticsRep.Name);
			sourceContext.AddReader(statisticsColumnsRep);

			ForeignKeyLoader foreignKeysRep = new ForeignKeyLoader();
			foreignKeysRep.AddDependency(tablesRep.Name);
			sourceContext.AddReader(foreignKeysRep);

			ForeignKeyColumnLoader foreignKeyColumnsRep = new ForeignKeyColumnLoader();
			// The foreign key columns reader depends on the foreign key reader. The foreign keys
			// therefore load before their columns.
			foreignKeyColumnsRep.AddDependency(foreignKeysRep.Name);
			sourceContext.AddReader(foreignKeyColumnsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddViewReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// Root of the view subtree. It mirrors the table setup for references, statistics,
			// indexes and full-text, but has no spatial, default or foreign-key readers.
			ViewReader viewRep = new ViewReader();
			viewRep.AddDependency(serverOptions.Name);
			sourceContext.AddReader(viewRep);

			DbObjectReader viewSysReferncesReader = new DbObjectReader(DbObjectType.View);
			viewSysReferncesReader.AddDependency(viewRep.Name);
			sourceContext.AddReader(viewSysReferncesReader);

			StatisticsQuery viewStatisticsRep = new StatisticsQuery(DbObjectType.View);
			viewStatisticsRep.AddDependency(viewRep.Name);
			sourceContext.AddReader(viewStatisticsRep);

			StatisticsColumnsQuery viewStatisticsColumnsRep = new StatisticsColumnsQuery(DbObjectType.View);
			viewStatisticsColumnsRep.AddDependency(viewStatisticsRep.Name);
			sourceContext.AddReader(viewStatisticsColumnsRep);

			ViewIndexes viewIndexesRep = new ViewIndexes();
			viewIndexesRep.AddDependency(viewRep.Name);
			sourceContext.AddReader(viewIndexesRep);

			IndexColumnsLoader viewIndexColsRep = new IndexColumnsLoader(DbObjectType.View);
			viewIndexColsRep.AddDependency(viewIndexesRep.Name);
			sourceContext.AddReader(viewIndexColsRep);

			// On the cloud-hosted edition, views get no full-text readers, matching the table
			// handling.
			if (!IsSqlAzureServer(sourceContext))
			{
				FullTextIndexQuery viewFullTextRep = new FullTextIndexQuery(DbObjectType.View);
				viewFullTextRep.AddDependency(viewRep.Name);
				sourceContext.AddReader(viewFullTextRep);

				FullTextIndexColumnLoader viewFullTextColsRep = new FullTextIndexColumnLoader(DbObjectType.View);
				viewFullTextColsRep.AddDependency(viewFullTextRep.Name);
				sourceContext.AddReader(viewFullTextColsRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddServerPrincipalReaders(IServerReaderContext sourceContext, CollectionQueryBase sTrgReader)
		{
			// Skipped below a version number of 9000000 or on the cloud-hosted edition. The
			// version is tested first, so the edition property is not read for old servers.
			if (sourceContext.ServerInfo.ServerVersionNumber < 9000000 || IsSqlAzureServer(sourceContext))
				return;

#if SERVER_OBJECT_READERS
			ServerPrincipalsReader principalsReader = new ServerPrincipalsReader();
			principalsReader.AddDependency(sTrgReader.Name);
			sourceContext.AddReader(principalsReader);
#endif
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddFunctionReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// All seven function readers are built and linked before any is added. The index
			// columns reader depends on the index constraints reader, and the others depend on the
			// function loader.
			SqlFunctionLoader funcRep = new SqlFunctionLoader();
			funcRep.AddDependency(serverOptions.Name);

			FunctionParametersQuery funcParamsRep = new FunctionParametersQuery();
			funcParamsRep.AddDependency(funcRep.Name);

			DbObjectReader funcRefsRep = new DbObjectReader(DbObjectType.TableValuedFunction);
			funcRefsRep.AddDependency(funcRep.Name);

			FunctionIndexConstraintsQuery funcIndexesRep = new FunctionIndexConstraintsQuery();
			funcIndexesRep.AddDependency(funcRep.Name);

			IndexColumnsLoader funcIndexColumnsRep = new IndexColumnsLoader(DbObjectType.TableValuedFunction);
			funcIndexColumnsRep.AddDependency(funcIndexesRep.Name);

			TableIndexesReader funcTableIndexesRep = new TableIndexesReader(DbObjectType.TableValuedFunction);
			funcTableIndexesRep.AddDependency(funcRep.Name);

			DefaultConstraintReader funcDefaultsRep = new DefaultConstraintReader(DbObjectType.TableValuedFunction);
			funcDefaultsRep.AddDependency(funcRep.Name);

			sourceContext.AddReader(funcRep);
			sourceContext.AddReader(funcParamsRep);
			sourceContext.AddReader(funcRefsRep);
			sourceContext.AddReader(funcIndexesRep);
			sourceContext.AddReader(funcIndexColumnsRep);
			sourceContext.AddReader(funcTableIndexesRep);
			sourceContext.AddReader(funcDefaultsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddServiceBrokerReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// A single variable is reused for each permissions reader. Each one is added before
			// the next assignment, so no earlier reader is lost.
			PermissionsQueries.PermissionsQueryBase permissionsRep;

			// These ten permission readers exist only when the server is not cloud-hosted. The
			// seven below are added on every server.
			if (!IsSqlAzureServer(sourceContext))
			{
				permissionsRep = new ServerPermissions.ServerPermissionsQuery();
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.MessageType);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.Contract);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.Service);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.RemoteServiceBinding);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.Route);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.FulltextCatalog);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.AsymmetricKey);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.SymmetricKey);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);

				permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.Certificate);
				permissionsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(permissionsRep);
			}

			// Added on every server and edition. Each reader depends only on the database reader.
			permissionsRep = new DatabasePermissions.DatabasePermissionsQuery();
			permissionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(permissionsRep);

			permissionsRep = new ObjectPermissions.ObjectPermissionsQuery();
			permissionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(permissionsRep);

			permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.Schema);
			permissionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(permissionsRep);

			permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.DatabasePrincipals);
			permissionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(permissionsRep);

			permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.Assembly);
			permissionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(permissionsRep);

			permissionsRep = new DataTypePermissions.DataTypePermissionsQuery();
			permissionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(permissionsRep);

			permissionsRep = new PermissionsQueries.PermissionsQueryBase(DbObjectType.XmlSchemaCollection);
			permissionsRep.AddDependency(databaseSysReader.Name);
			sourceContext.AddReader(permissionsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddDatabaseUserReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// The schemas, roles and numbered-bodies readers all depend on the users reader, so it
			// must stay in this group.
#if SERVER_OBJECT_READERS
			DatabaseUsersReader usersRep = new DatabaseUsersReader();
			usersRep.AddDependency(serverOptions.Name);

			DatabaseSchemasReader schemasRep = new DatabaseSchemasReader();
			schemasRep.AddDependency(usersRep.Name);
#else
			NamedObjectReader usersRep = serverOptions;
#endif

			DatabaseRoleLoader rolesRep = new DatabaseRoleLoader();
			rolesRep.AddDependency(usersRep.Name);

			ProcedureBodies.ProcedureNumberedBodiesQuery numberedBodiesRep = new ProcedureBodies.ProcedureNumberedBodiesQuery();
			numberedBodiesRep.AddDependency(usersRep.Name);

#if SERVER_OBJECT_READERS
			sourceContext.AddReader(usersRep);
			sourceContext.AddReader(schemasRep);
#endif
			sourceContext.AddReader(rolesRep);
			sourceContext.AddReader(numberedBodiesRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddFullTextReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader, NamedObjectReader serverOptions)
		{
			// DML triggers hang off serverOptions, while DDL triggers hang off the database
			// reader. Each trigger detail reader depends on its own trigger reader.
			DmlTriggerReader dmlTriggersRep = new DmlTriggerReader();
			dmlTriggersRep.AddDependency(serverOptions.Name);

			TriggerOrders triggerOrdersRep = new TriggerOrders();
			triggerOrdersRep.AddDependency(dmlTriggersRep.Name);

			DdlTriggerReader ddlTriggersRep = new DdlTriggerReader();
			ddlTriggersRep.AddDependency(databaseSysReader.Name);

			TriggerEvents triggerEventsRep = new TriggerEvents();
			triggerEventsRep.AddDependency(ddlTriggersRep.Name);

			sourceContext.AddReader(dmlTriggersRep);
			sourceContext.AddReader(triggerOrdersRep);
			sourceContext.AddReader(ddlTriggersRep);
			sourceContext.AddReader(triggerEventsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddSearchPropertyReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// Both readers are added unconditionally and depend only on serverOptions.
#if SERVER_OBJECT_READERS
			SearchPropertyListsReader searchPropertyListsRep = new SearchPropertyListsReader();
			searchPropertyListsRep.AddDependency(serverOptions.Name);
#endif

			DefaultReader defaultsRep = new DefaultReader();
			defaultsRep.AddDependency(serverOptions.Name);

#if SERVER_OBJECT_READERS
			sourceContext.AddReader(searchPropertyListsRep);
#endif
			sourceContext.AddReader(defaultsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddExternalLanguageReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			if (!IsSqlAzureServer(sourceContext))
			{
				// The full-text catalog reader is skipped on the cloud-hosted edition.
				FullTextCatalogLoader catalogsRep = new FullTextCatalogLoader();
				catalogsRep.AddDependency(databaseSysReader.Name);
				sourceContext.AddReader(catalogsRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddSpatialIndexReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			if (!IsSqlAzureServer(sourceContext))
			{
				// Stoplists need a version number of at least 10000000. Stopwords depend on
				// stoplists.
				if (sourceContext.ServerInfo.ServerVersionNumber >= 10000000)
				{
					FullTextStoplistQuery stoplistsRep = new FullTextStoplistQuery();
					stoplistsRep.AddDependency(databaseSysReader.Name);
					sourceContext.AddReader(stoplistsRep);

					FullTextStopwordQuery stopwordsRep = new FullTextStopwordQuery();
					stopwordsRep.AddDependency(stoplistsRep.Name);
					sourceContext.AddReader(stopwordsRep);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddPartitionReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			if (!IsSqlAzureServer(sourceContext))
			{
				// Version number at least 9000000, and not cloud-hosted. Partition functions
				// depend on partition schemes, and policy predicates depend on policies.
				if (sourceContext.ServerInfo.ServerVersionNumber >= 9000000)
				{
					PartitionSchemesReader partSchemeRep = new PartitionSchemesReader();
					partSchemeRep.AddDependency(databaseSysReader.Name);
					sourceContext.AddReader(partSchemeRep);

					PartitionFunctionsReader partitionFuncRep = new PartitionFunctionsReader();
					partitionFuncRep.AddDependency(partSchemeRep.Name);
					sourceContext.AddReader(partitionFuncRep);

#if SERVER_OBJECT_READERS
					SecurityPoliciesReader policiesRep = new SecurityPoliciesReader();
					policiesRep.AddDependency(databaseSysReader.Name);
					sourceContext.AddReader(policiesRep);

					SecurityPolicyPredicatesReader predicatesRep = new SecurityPolicyPredicatesReader();
					predicatesRep.AddDependency(policiesRep.Name);
					sourceContext.AddReader(predicatesRep);
#endif
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSymmetricKeyReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader)
		{
			// Same gate as the partition readers: a version number of at least 9000000, and not
			// cloud-hosted.
			if (!IsSqlAzureServer(sourceContext) &&
				sourceContext.ServerInfo.ServerVersionNumber >= 9000000)
			{
				SymmetricKeyQuery keysRep = new SymmetricKeyQuery();
				keysRep.AddDependency(databaseSysReader.Name);

				SymmetricKeyMechanismQuery mechanismsRep = new SymmetricKeyMechanismQuery();
				mechanismsRep.AddDependency(keysRep.Name);

#if SERVER_OBJECT_READERS
				SequenceTypesReader sequenceTypesRep = new SequenceTypesReader();
				sequenceTypesRep.AddDependency(databaseSysReader.Name);
#endif

				// The add order here (keys, sequence types, mechanisms) differs from the creation
				// order. The mechanisms dependency on keys is declared by name, so it holds either
				// way.
				sourceContext.AddReader(keysRep);
#if SERVER_OBJECT_READERS
				sourceContext.AddReader(sequenceTypesRep);
#endif
				sourceContext.AddReader(mechanismsRep);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddServerPermissionReaders(IServerReaderContext sourceContext, NamedObjectReader serverOptions)
		{
			// Two separate early returns. Servers with a version number below 9000000 and
			// cloud-hosted servers both get no reader here.
			if (sourceContext.ServerInfo.ServerVersionNumber < 9000000)
				return;

			if (IsSqlAzureServer(sourceContext))
				return;

			XmlCollectionReader xmlCollectionsRep = new XmlCollectionReader();
			xmlCollectionsRep.AddDependency(serverOptions.Name);
			sourceContext.AddReader(xmlCollectionsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
#if SERVER_OBJECT_READERS
		protected void AddLinkedServerLoginMappingReaders(IServerReaderContext sourceContext, DatabaseUsers usersReader, LinkedServerLoginsReader linkedLoginsReader)
#else
		protected void AddLinkedServerLoginMappingReaders(IServerReaderContext sourceContext, DatabaseUsers usersReader)
#endif
		{
			if (IsSqlAzureServer(sourceContext))
				return;

			// This reader has two dependencies, the users reader and the linked logins reader.
			// Both must already be registered in the same context.
			PrincipalProperties.PrincipalExtendedPropertiesQuery principalPropsRep = new PrincipalProperties.PrincipalExtendedPropertiesQuery();
			principalPropsRep.AddDependency(usersReader.Name);
#if SERVER_OBJECT_READERS
			principalPropsRep.AddDependency(linkedLoginsReader.Name);
#endif
			sourceContext.AddReader(principalPropsRep);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AddExternalDataReaders(IServerReaderContext sourceContext, DatabaseReader databaseSysReader, NamedObjectReader serverOptions)
		{
			// Everything below requires a version number of at least 9000000 and a server that is
			// not cloud-hosted.
			if (sourceContext.ServerInfo.ServerVersionNumber < 9000000 || IsSqlAzureServer(sourceContext))
				return;

#if SERVER_OBJECT_READERS
			ColumnEncryptionKeysReader encryptionKeysRep = new ColumnEncryptionKeysReader();
			encryptionKeysRep.AddDependency(databaseSysReader.Name);

#endif
			ExtendedPropertyTriggerReader extPropTriggersRep = new ExtendedPropertyTriggerReader();
			extPropTriggersRep.AddDependency(databaseSysReader.Name);

#if SERVER_OBJECT_READERS
			ExternalDataSourcesReader dataSourcesRep = new ExternalDataSourcesReader();
			dataSourcesRep.AddDependency(serverOptions.Name);

			ExternalFileFormatsReader fileFormatsRep = new ExternalFileFormatsReader();
			fileFormatsRep.AddDependency(serverOptions.Name);

			ExternalTablesReader externalTablesRep = new ExternalTablesReader();
			externalTablesRep.AddDependency(serverOptions.Name);

#endif
			// Unlike the others, this reader is added immediately, inside the version check for
			// 10000000 or more. It is therefore registered before the readers created above it.
			if (sourceContext.ServerInfo.ServerVersionNumber >= 10000000)
			{
				TableTypeColumnExtendedPropertyReader tableTypeColumnPropsRep = new TableTypeColumnExtendedPropertyReader();
				tableTypeColumnPropsRep.AddDependency(serverOptions.Name);
				sourceContext.AddReader(tableTypeColumnPropsRep);
			}

#if SERVER_OBJECT_READERS
			ExternalResourcesReader externalResourcesRep = new ExternalResourcesReader();
			externalResourcesRep.AddDependency(serverOptions.Name);

			ExternalLibrariesReader externalLibrariesRep = new ExternalLibrariesReader();
			externalLibrariesRep.AddDependency(serverOptions.Name);

			PlanGuidesReader planGuidesRep = new PlanGuidesReader();
			planGuidesRep.AddDependency(serverOptions.Name);

			DatabaseScopedCredentialsReader scopedCredentialsRep = new DatabaseScopedCredentialsReader();
			scopedCredentialsRep.AddDependency(databaseSysReader.Name);

			DatabaseScopedKeysReader scopedKeysRep = new DatabaseScopedKeysReader();
			scopedKeysRep.AddDependency(databaseSysReader.Name);

#endif
			XmlSchemaCollectionPropertyReader xmlSchemaPropsRep = new XmlSchemaCollectionPropertyReader();
			xmlSchemaPropsRep.AddDependency(serverOptions.Name);

#if SERVER_OBJECT_READERS
			ServiceRoutesReader serviceRoutesRep = new ServiceRoutesReader();
			serviceRoutesRep.AddDependency(databaseSysReader.Name);

			SensitivityLabelsReader sensitivityLabelsRep = new SensitivityLabelsReader();
			sensitivityLabelsRep.AddDependency(databaseSysReader.Name);

			ServerStatisticsReader serverStatisticsRep = new ServerStatisticsReader();
			serverStatisticsRep.AddDependency(databaseSysReader.Name);

			DatabaseEncryptionReader databaseEncryptionRep = new DatabaseEncryptionReader();
			databaseEncryptionRep.AddDependency(databaseSysReader.Name);

#endif
			// The remaining fifteen readers are added only after all of them are built. The
			// readers created before the version check are added here, after the table-type
			// property reader.
#if SERVER_OBJECT_READERS
			sourceContext.AddReader(encryptionKeysRep);
#endif
			sourceContext.AddReader(extPropTriggersRep);
#if SERVER_OBJECT_READERS
			sourceContext.AddReader(dataSourcesRep);
			sourceContext.AddReader(fileFormatsRep);
			sourceContext.AddReader(externalTablesRep);
			sourceContext.AddReader(externalResourcesRep);
			sourceContext.AddReader(externalLibrariesRep);
			sourceContext.AddReader(planGuidesRep);
			sourceContext.AddReader(scopedCredentialsRep);
			sourceContext.AddReader(scopedKeysRep);
#endif
			sourceContext.AddReader(xmlSchemaPropsRep);
#if SERVER_OBJECT_READERS
			sourceContext.AddReader(serviceRoutesRep);
			sourceContext.AddReader(sensitivityLabelsRep);
			sourceContext.AddReader(serverStatisticsRep);
			sourceContext.AddReader(databaseEncryptionRep);
#endif
		}
	}
}
