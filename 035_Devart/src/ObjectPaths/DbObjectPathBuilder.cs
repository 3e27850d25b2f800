/*
 * Turns a database object into a chain of NavigationPath nodes that locates it in a tree: a fixed
 * root, the connection string, "Databases", an optional system-databases folder, the database
 * name, then category folders and object names. BuildPath builds this fixed prefix, and
 * BuildPathInternal builds the tail by climbing from an object to its OwnerObject, so each owner's
 * segments are placed before its child's. Category folders come from walking categoryParents
 * upward from an object type through nested folder names. Functions and triggers skip the owner
 * climb and go through their own factories. The static tables are only read after initialization.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Utils;
using DB=Devart.SytaTor.DbObjects;
using SQLSERVER=Devart.SytaTor.DbObjects.SqlServer;

namespace ObjectPaths
{
	internal class DbObjectPathBuilder : IDbObjectPathBuilder
	{
		/// <summary>
		/// Takes the object and the tail already built below it, and returns the new head of the
		/// chain.
		/// </summary>
		private delegate NavigationPath PathFactory(IDbObject dbObject, NavigationPath leaf);
		
		/// <summary>
		/// Keys are matched against ObjectType with the default ordinal, case-sensitive comparison.
		/// </summary>
		private static Dictionary<String, PathFactory> pathFactories = 
		 new Dictionary<String, PathFactory>
           {
		    {"Function", BuildFunctionPath},
			{"Trigger", BuildTriggerPath}	
		   };
		
		/// <summary>
		/// Names of these types are turned into a pattern and their nodes flagged with IsRegexp
		/// instead of being matched literally.
		/// </summary>
		static HashSet<string> regexObjectTypes = new HashSet<string>
		{
		 "Column",
		 "Index",
		 "SpatialIndex",
		 "UserDataType"
		};

		/// <summary>
		/// Maps a child to its parent, where keys are either object type names or folder names.
		/// GetCategoryPath follows it until a name has no entry, so the map must contain no cycle
		/// or that loop never ends.
		/// </summary>
		static Dictionary<String, String> categoryParents =
		  new Dictionary<String, String>
            {
                { "Function", "Functions"},
                { "Column" , "Columns"},
                { "Table" , "Tables"},
                { "View", "Views"},
                { "User", "Users" },
                { "Synonym", "Synonyms" },
                { "DatabaseRole", "Database Roles" },
                { "ApplicationRole", "Application Roles" },
                { "Route", "Routes"},
                { "Certificate", "Certificates" },

                // Indexes and Keys

                { "Index", "Indexes"},
                { "SpatialIndex","Indexes" },
                { "UniqueKey", "Keys"},
                { "ForeignKey", "Keys"},
                { "Sequence", "Sequences" },
                { "BrokerPriority", "Broker Priorities" },

                // Programming

                { "Rule", "Rules"},
                { "Procedure", "Stored Procedures"},
                { "Trigger", "Triggers"},
                { "DdlTrigger", "Database Triggers" },
                { "MessageType", "Message Types"},
                { "Schema", "Schemas" },
                { "Assembly", "Assemblies"},
                { "SymmetricKey", "Symmetric Keys" },
                { "AsymmetricKey", "Asymmetric Keys" },
                { "PartitionFunction", "Partition Functions" },
                { "PartitionScheme", "Partition Schemas" },

                // Types
                
                { "XmlSchemaCollection", "XML Schema Collections" },
                { "UserDefinedType", "User-Defined Types" },
                { "UserTableType", "User-Defined Table Types" },
                { "UserDataType", "User-Defined Data Types" },
                { "ClrType", "User-Defined Types" },

                // Defaults and Constraints

                { "Default", "Defaults" },
                { "DefaultConstraint", "Constraints" },
                { "CheckConstraint", "Constraints" },
                { "IndexConstraint", "Constraints" },

                // Service Broker

                { "Contract", "Contracts" },
                { "Queue", "Queues" },
                { "Service", "Services" },
                { "FullTextCatalog", "Full Text Catalogs"},
                { "FullTextStoplist", "Full Text Stoplists" },

                { "Assemblies", "Programmability" },
                { "Functions", "Programmability" },
                { "Stored Procedures", "Programmability" },
                { "Database Triggers", "Programmability" },
                { "Rules", "Programmability" },
                { "Defaults", "Programmability" },
                { "Types", "Programmability" },
                { "Sequences", "Programmability" },

                { "Message Types", "Service Broker" },
                { "Contracts", "Service Broker" },
                { "Queues", "Service Broker" },
                { "Services", "Service Broker" },
                { "Routes", "Service Broker" },
                { "Remote Service Binding", "Service Broker" },
                { "Broker Priorities", "Service Broker" },

                { "Full Text Catalogs", "Storage" },
                { "Full Text Stoplists", "Storage" },
                { "Partition Functions", "Storage" },
                { "Partition Schemas", "Storage" },

                { "Users", "Security" },
                { "Roles", "Security" },
                { "Schemas", "Security" },
                { "Certificates", "Security" },
                { "Symmetric Keys", "Security" },
                { "Asymmetric Keys", "Security" },

                { "Database Roles", "Roles" },
                { "Application Roles", "Roles" },

                { "XML Schema Collections", "Types" },
                { "User-Defined Data Types", "Types" },
                { "User-Defined Table Types", "Types" },
                { "User-Defined Types", "Types" }
               };

		public NavigationPath BuildPath(IDbObject dbObject)
		{
			NavigationPath root = new NavigationPath("NavigationRoot.ServerDbObject");
			NavigationPath pos = root;
			pos.NextPath = new NavigationPath(dbObject.ConnectionSupport.ConnectionString);
			pos = pos.NextPath;
			pos.NextPath = new NavigationPath("Databases");
			pos = pos.NextPath;
			
			// For an owned object, such as a column, the database comes from the owner's Owner,
			// one level up.
			string dbName = (dbObject.OwnerObject != null) ? dbObject.OwnerObject.Owner : dbObject.Owner;
			if (DB.SqlServer.SqlDatabase.IsSystemDatabase(dbName))
			{
				pos.NextPath = new NavigationPath(MsSqlSR.SystemDatabases);
				pos = pos.NextPath;
			}
			pos.NextPath = new NavigationPath(dbName);
			pos = pos.NextPath;

			pos.NextPath = BuildPathInternal(dbObject, null);

			return root;
		}

		/// <summary>
		/// Wraps leaf in one folder node per step up the map, with each new folder placed in front.
		/// For "DatabaseRole", the steps are "Database Roles", "Roles", "Security", giving Security
		/// / Roles / Database Roles / leaf. A type with no entry, or an empty name, returns leaf
		/// unchanged.
		/// </summary>
		private static NavigationPath GetCategoryPath(string categoryName, NavigationPath leaf)
		{
			while (!String.IsNullOrEmpty(categoryName) && categoryParents.ContainsKey(categoryName))
			{
				categoryName = categoryParents[categoryName];
				leaf = new NavigationPath(categoryName) {NextPath = leaf};
			}
			return leaf;
		}

		/// <summary>
		/// Builds the segments for an object and every owner above it, ending with leaf.
		/// </summary>
		private static NavigationPath BuildPathInternal(IDbObject dbObject, NavigationPath leaf)
		{
			// Triggers and functions return straight from their factories and never climb
			// OwnerObject.
			if (pathFactories.ContainsKey(dbObject.ObjectType)) return pathFactories[dbObject.ObjectType](dbObject, leaf);

			bool returnToLoop = dbObject.OwnerObject != null;
			// An owned object's schema is left out because the owner's own segment already carries
			// it.
			string leafName = returnToLoop ? dbObject.Name : Concatenate(dbObject.SchemaName, dbObject.Name);
			
			bool isRegexp = regexObjectTypes.Contains(dbObject.ObjectType);
			if (isRegexp) leafName = CreateRegex(leafName);

			NavigationPath path = new NavigationPath(leafName);
			path.NextPath = leaf;
			path.IsRegexp = isRegexp;

			
			path = GetCategoryPath(dbObject.ObjectType, path);

			// For column "Id" of table dbo.Orders, the first pass yields Columns / Id-pattern, and
			// the recursive pass on the table puts Tables / dbo.Orders in front.
			if (returnToLoop) return BuildPathInternal(dbObject.OwnerObject, path);

			return path;
		}

		/// <summary>
		/// For a trigger on a table, builds Tables / schema.table / Triggers / name / leaf.
		/// </summary>
		static NavigationPath BuildTriggerPath(IDbObject dbObject, NavigationPath leaf)
		{
			SQLSERVER.SqlTrigger trigger = dbObject as SQLSERVER.SqlTrigger;
			if (trigger != null && !String.IsNullOrEmpty(trigger.TableName))
			{
				var triggerPath = new NavigationPath(dbObject.Name);
				triggerPath.NextPath = leaf;
				triggerPath = GetCategoryPath("Trigger", triggerPath);

				var tablePath = new NavigationPath(Concatenate(dbObject.SchemaName, trigger.TableName));
				tablePath.NextPath = triggerPath;
				return GetCategoryPath("Table", tablePath);
			}
			// Without a table name, nothing is added, and BuildPath ends at the database node when
			// leaf is null.
			return leaf;
		}

		/// <summary>
		/// Places schema.name under a folder chosen by FunctionCategory, and then under
		/// Programmability / Functions.
		/// </summary>
		static NavigationPath BuildFunctionPath(IDbObject dbObject, NavigationPath leaf)
		{
			SQLSERVER.SqlFunction function = dbObject as SQLSERVER.SqlFunction;

			var leafNamePath = new NavigationPath(Concatenate(dbObject.SchemaName, dbObject.Name));
			leafNamePath.NextPath = leaf;
			NavigationPath path = leafNamePath;
			// An object that is not a SqlFunction gets no folders at all, only its name node.
			if (function != null)
			{
				switch (function.FunctionCategory)
				{
					case SQLSERVER.FunctionCategory.Aggregate:
						path = new NavigationPath("Aggregate Functions");
						path.NextPath = leafNamePath;
						break;
					case SQLSERVER.FunctionCategory.Scalar:
						path = new NavigationPath("Scalar-valued Functions");
						path.NextPath = leafNamePath;
						break;
					case SQLSERVER.FunctionCategory.Table:
						path = new NavigationPath("Table-valued Functions");
						path.NextPath = leafNamePath;
						break;
					// With the kind unknown, it builds all three kind folders over one shared name
					// node.
					case SQLSERVER.FunctionCategory.Unknown:
						NavigationPath aggregate = new NavigationPath("Aggregate Functions");
						aggregate.NextPath = leafNamePath;
						aggregate = GetCategoryPath("Function", aggregate);
						
						NavigationPath scalarPath = new NavigationPath("Scalar-valued Functions");
						scalarPath.NextPath = leafNamePath;
						// aggregate.NextPath is the "Functions" node, so the scalar and
						// table-valued folders are added to its NextPathes, next to the aggregate
						// branch.
						aggregate.NextPath.NextPathes.Add(scalarPath); 
						
						NavigationPath tablePath = new NavigationPath("Table-valued Functions");
						tablePath.NextPath = leafNamePath;
						aggregate.NextPath.NextPathes.Add(tablePath);

						return aggregate; 
				}
				path = GetCategoryPath("Function", path);
			}
			return path;
		}

		/// <summary>
		/// Takes the pattern MiscUtils produces for the identifier and appends a space and one or
		/// more characters of any kind.
		/// </summary>
		private static String CreateRegex(String identifier)
		{
			StringBuilder regex = new StringBuilder();
			regex.Append(MiscUtils.GetRegexpPattern(identifier, false, false, false));
            regex.Append(" (.+)");
			return regex.ToString();
		}

        /// <summary>
        /// ("dbo", "Orders") gives "dbo.Orders", while a null or empty parent gives "Orders". The
        /// invariant culture keeps the format independent of the locale.
        /// </summary>
        private static String Concatenate(String parentName, String objectName)
		{
			if (!String.IsNullOrEmpty(parentName))
			{
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", parentName, objectName);
			}
			return objectName;
		}
	}
}
