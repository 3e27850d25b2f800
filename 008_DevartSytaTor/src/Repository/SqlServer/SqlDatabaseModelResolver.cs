/*
 * Completes database models after binding and resolves their SourceDatabase reference. After
 * binding, empty or unset properties of the database's parent server are first filled from the
 * server given at construction. The database's missing collation, compatibility level and
 * full-text language are then taken from that server. A SourceDatabase reference is matched by
 * name: under a named root server, under the database's own parent, or among root databases that
 * have no parent. All other references go to the base resolver.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels.SqlServer;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlDatabaseModelResolver : SqlServerModelResolver
	{
		private IDbObjectModel initialServer;

		public SqlDatabaseModelResolver(IIocContainer container, IObjectRepository repository, IDbObjectModel initialServer)
			: base(container, repository)
		{
			this.initialServer = initialServer;
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Database; }
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			SetDatabaseCollation(modelInfo);
			return base.AfterResolve(modelInfo);
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			// Only the reference described as "SourceDatabase" is handled here.
			if (reference.Description == "SourceDatabase")
				return ResolveSourceDatabase(modelInfo, reference);

			return base.ResolveReference(modelInfo, reference);
		}

		private void SetDatabaseCollation(BinderModelInfo modelInfo)
		{
			SqlDatabaseModel database = (SqlDatabaseModel)modelInfo.Model;

			SqlServerModel serverFromAlter = initialServer as SqlServerModel;
			SqlServerModel serverFromDb = database.Parent.Object is SqlServerModel ? (SqlServerModel)database.Parent.Object : null;

			// When both servers exist, the parent server keeps its own values and takes only empty
			// names and non-positive versions from the construction server; otherwise whichever
			// server exists is used.
			if (serverFromDb != null && serverFromAlter != null)
			{
				if (String.IsNullOrEmpty(serverFromDb.CollationName))
				{
					serverFromDb.CollationName = serverFromAlter.CollationName;
				}
				if (serverFromDb.ServerVersion <= 0)
				{
					serverFromDb.ServerVersion = serverFromAlter.ServerVersion;
				}
				if (String.IsNullOrEmpty(serverFromDb.DefaultFulltextLanguage))
				{
					serverFromDb.DefaultFulltextLanguage = serverFromAlter.DefaultFulltextLanguage;
				}
			}
			else
				serverFromDb = serverFromDb ?? serverFromAlter;
			if (serverFromDb != null)
			{
				if (String.IsNullOrEmpty(database.CollationName))
				{
					database.CollationName = serverFromDb.CollationName;
				}
				// A compatibility level of 0 counts as unset and is derived from the server
				// version, for example 11001440 gives 110.
				if (database.CompatibilityLevel == 0)
				{
					database.CompatibilityLevel = ConvertServerVersion(serverFromDb.ServerVersion);
				}
				if (String.IsNullOrEmpty(database.DefaultFulltextLanguage))
				{
					database.DefaultFulltextLanguage = serverFromDb.DefaultFulltextLanguage;
				}
			}
		}

		/// <summary>
		/// Known ServerVersion values map to a compatibility level, for example 10500000 to 100 and
		/// 11001440 to 110. Any other value is mapped from its major version number.
		/// </summary>
		private int ConvertServerVersion(int serverVersion)
		{
			// In the default branch integer division drops the minor digits, for example 15002000
			// / 1000000 = 15, and 15 * 10 = 150.
			switch (serverVersion)
			{
				case 8000000:
					return 80;
				case 9000000:
				case 9003027:
					return 90;
				case 10000000:
				case 10500000:
					return 100;
				case 11000000:
				case 11001440:
					return 110;
				case 12000000:
					return 120;
				case 13000000:
					return 130;
				default:
					return serverVersion / 1000000 * 10;
			}
		}

		private bool ResolveSourceDatabase(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			IDbObjectModel model = modelInfo.Model;
			IDbObjectModel container = modelInfo.ParentModel;

			IList<string> fullName = reference.GetFullName();
			// A multi-part name with a non-empty first part names a server, which is searched
			// among the repository's root servers; otherwise the database's own parent object is
			// the container.
			container = fullName.Count > 1 && !string.IsNullOrEmpty(fullName[0])
				            ? Repository.GetRootObjects(DbObjectType.Server).FirstOrDefault(root => IsNameEquals(root.Name, fullName[0]))
				            : model.Parent.Object;

			// With no container, either because the named server was not found or because the
			// database has no parent, only parentless root databases are searched, and the model
			// itself is excluded so it cannot be its own source.
			reference.Object = container == null
				                   ? Repository.GetRootObjects(DbObjectType.Database).FirstOrDefault(
					                   root =>
						                   root != model && root.Parent.Object == null && IsNameEquals(root.Name, reference.Name))
				                   : container.Members.GetMembersOfType(DbObjectType.Database)
				                              .FirstOrDefault(db => IsNameEquals(db.Name, reference.Name));

			// No match leaves the reference unresolved and reports false.
			return reference.Object != null;
		}
	}
}
