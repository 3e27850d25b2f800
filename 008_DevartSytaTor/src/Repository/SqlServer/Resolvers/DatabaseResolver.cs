/*
 * Fills in SQL Server database models after binding and resolves their "SourceDatabase" reference.
 * AfterResolve first copies the collation, the full-text language and a compatibility level from
 * the parent server into the database, then calls the base step. The server model passed to the
 * constructor fills gaps in the parent server, or stands in for it when the database has none.
 * ResolveReference handles only "SourceDatabase" itself and passes every other reference to the
 * base class. GetCompatibilityLevel turns a server version number into a level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer.Resolvers
{
  internal class DatabaseResolver : SqlModelResolver
  {
    /// <summary>
    /// Server model given as the third constructor argument. The as-casts below ignore it when it
    /// is null or not a SqlServerModel.
    /// </summary>
    private IDbObjectModel defaultServer;

    public DatabaseResolver(IIocContainer c, IObjectRepository d, IDbObjectModel m)
      : base(c, d)
    {
      this.defaultServer = m;
    }

    public override DbObjectType ModelType
    {
      get
      {
        return DbObjectType.Database;
      }
    }

    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      // Runs before base.AfterResolve, so the inherited values are already set when the base step
      // executes.
      this.InheritServerProperties(modelInfo);
      return base.AfterResolve(modelInfo);
    }

    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      if (!(reference.Description == "SourceDatabase"))
        return base.ResolveReference(modelInfo, reference);
      return this.ResolveSourceDatabase(modelInfo, reference);
    }

    private void InheritServerProperties(BinderModelInfo modelInfo)
    {
      SqlDatabaseModel sqlDatabaseModel = (SqlDatabaseModel) modelInfo.Model;
      SqlServerModel defaultServerModel = this.defaultServer as SqlServerModel;
      SqlServerModel serverModel = sqlDatabaseModel.Parent.Object as SqlServerModel;
      // When both server models exist, the empty fields of the parent server are filled from the
      // default first. This changes the shared parent server model, not only the database.
      if (serverModel != null && defaultServerModel != null)
      {
        if (string.IsNullOrEmpty(serverModel.CollationName))
          serverModel.CollationName = defaultServerModel.CollationName;
        if (serverModel.ServerVersion <= 0)
          serverModel.ServerVersion = defaultServerModel.ServerVersion;
        if (string.IsNullOrEmpty(serverModel.DefaultFulltextLanguage))
          serverModel.DefaultFulltextLanguage = defaultServerModel.DefaultFulltextLanguage;
      }
      else
        serverModel = serverModel ?? defaultServerModel;
      // If only one of the two server models exists, that one is used. If neither exists, the
      // database keeps its values.
      if (serverModel == null)
        return;
      if (string.IsNullOrEmpty(sqlDatabaseModel.CollationName))
        sqlDatabaseModel.CollationName = serverModel.CollationName;
      // A level of 0 counts as unset. A server version of 0 also maps to 0, so the level stays
      // unset.
      if (sqlDatabaseModel.CompatibilityLevel == 0)
        sqlDatabaseModel.CompatibilityLevel = this.GetCompatibilityLevel(serverModel.ServerVersion);
      if (!string.IsNullOrEmpty(sqlDatabaseModel.DefaultFulltextLanguage))
        return;
      sqlDatabaseModel.DefaultFulltextLanguage = serverModel.DefaultFulltextLanguage;
    }

    private int GetCompatibilityLevel(int serverVersion)
    {
      // Maps a server version number to a compatibility level, e.g. 10500000 gives 100. An
      // unlisted version is mapped from its major version number.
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
        // Integer division drops the minor part. For example, 14000000 gives 140 and 10250000
        // gives 100. Any version below 1000000 gives 0.
        default:
          return serverVersion / 1000000 * 10;
      }
    }

    /// <summary>
    /// Looks for the server first. A full name with more than one part and a non-empty first part
    /// names a server, which is matched by name against the root server objects; otherwise the
    /// database's own parent server is used. With a server, the target is the first of its Database
    /// members named reference.Name. Without one, the target is a root database that has no parent
    /// server and is not this model. For example, ["srv", "db"] looks for "db" under server "srv".
    /// reference.Object is overwritten, including with null, and the result tells whether a target
    /// was found.
    /// </summary>
    private bool ResolveSourceDatabase(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDbObjectModel model = modelInfo.Model;
      IDbObjectModel dbObjectModel = modelInfo.ParentModel;
      IList<string> fullName = reference.GetFullName();
      dbObjectModel = fullName.Count > 1 && !string.IsNullOrEmpty(fullName[0]) ? Enumerable.FirstOrDefault<IDbObjectModel>((System.Collections.Generic.IEnumerable<IDbObjectModel>) this.Repository.GetRootObjects(DbObjectType.Server), root => this.IsNameEquals(root.Name, fullName[0])) : model.Parent.Object;
      reference.Object = dbObjectModel == null ? Enumerable.FirstOrDefault<IDbObjectModel>((System.Collections.Generic.IEnumerable<IDbObjectModel>) this.Repository.GetRootObjects(DbObjectType.Database), root => root != model && root.Parent.Object == null && this.IsNameEquals(root.Name, reference.Name)) : Enumerable.FirstOrDefault<IDbObjectModel>((System.Collections.Generic.IEnumerable<IDbObjectModel>) dbObjectModel.Members.GetMembersOfType(DbObjectType.Database), db => this.IsNameEquals(db.Name, reference.Name));
      return reference.Object != null;
    }
  }
}
