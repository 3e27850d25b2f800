/*
 * Fills settings a resolved database left empty (collation, compatibility level and default
 * full-text language) from its parent server model. Before that, it fills the parent server's own
 * gaps from the initial server passed at construction. It also resolves references described as
 * "SourceDatabase" by name: first under a named or parent server, otherwise among parentless root
 * databases. All other references go to the base resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Repository.SqlServer
{
  internal class SqlDatabaseModelResolver : SqlServerModelResolver
  {
    private readonly IDbObjectModel initialServer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SqlDatabaseModelResolver(Shell.IIocContainer container, IObjectRepository repository, IDbObjectModel initialServer)
      : base(container, repository)
    {
      this.initialServer = initialServer;
    }

    public override DbObjectType ModelType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return DbObjectType.Database; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool AfterResolve(BinderModelInfo modelInfo)
    {
      SetDatabaseCollation(modelInfo);
      return base.AfterResolve(modelInfo);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      if (reference.Description == "SourceDatabase")
      {
        return ResolveSourceDatabase(modelInfo, reference);
      }

      return base.ResolveReference(modelInfo, reference);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetDatabaseCollation(BinderModelInfo modelInfo)
    {
      SqlDatabaseModel db = (SqlDatabaseModel) modelInfo.Model;

      SqlServerModel initialModel = initialServer as SqlServerModel;
      // Both are 'as' casts, so either may be null. The branches below cover having both, one or
      // neither.
      SqlServerModel parentModel = ((DbObjectModel)db).Parent.Object as SqlServerModel;
      // With both servers known, the initial server acts only as a fallback for values the parent
      // left unset. A ServerVersion of zero or less counts as unset.
      if (parentModel != null && initialModel != null)
      {
        if (string.IsNullOrEmpty(parentModel.CollationName))
        {
          parentModel.CollationName = initialModel.CollationName;
        }

        if (parentModel.ServerVersion <= 0)
        {
          parentModel.ServerVersion = initialModel.ServerVersion;
        }

        if (string.IsNullOrEmpty(parentModel.DefaultFulltextLanguage))
        {
          parentModel.DefaultFulltextLanguage = initialModel.DefaultFulltextLanguage;
        }

      }
      else
      {
        // With only one server known, that one supplies the database defaults. With neither,
        // parentModel stays null and the database is left as is.
        parentModel = parentModel ?? initialModel;
      }
      if (parentModel != null)
      {
        if (string.IsNullOrEmpty(db.CollationName))
        {
          db.CollationName = parentModel.CollationName;
        }

        // Zero marks an unset compatibility level, which is then derived from the server version.
        if (db.CompatibilityLevel == 0)
        {
          db.CompatibilityLevel = ConvertServerVersion(parentModel.ServerVersion);
        }

        if (string.IsNullOrEmpty(db.DefaultFulltextLanguage))
        {
          db.DefaultFulltextLanguage = parentModel.DefaultFulltextLanguage;
        }
      }
    }

    /// <summary>
    /// Maps known server version numbers to compatibility levels; any other value is mapped
    /// from its major version number.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private int ConvertServerVersion(int serverVersion)
    {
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
          // Other versions keep only the major number, through integer division. For example,
          // 15000000 / 1000000 * 10 gives 150. Any version below 1000000 gives 0.
          return serverVersion / 1000000 * 10;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ResolveSourceDatabase(BinderModelInfo modelInfo, IDbObjectReference reference)
    {
      IDbObjectModel parentModel = modelInfo.ParentModel;

      IList<string> fullName = reference.GetFullName();
   
      // A reference whose first name part is non-empty is looked up among root servers by that
      // name. Otherwise the database's own parent is used. An unknown server name yields null
      // here.
      parentModel = fullName.Count > 1 && !string.IsNullOrEmpty(fullName[0])
        ? Repository.GetRootObjects(DbObjectType.Server).FirstOrDefault(root => IsNameEquals(root.Name, fullName[0]))
        : modelInfo.Model.Parent.Object;

      // Without a server, the search covers root databases that have no parent, excluding the
      // model being resolved. With a server, only that server's database members are searched. In
      // both cases the match is by name.
      reference.Object = parentModel == null
        ? Repository.GetRootObjects(DbObjectType.Database).FirstOrDefault(
          root => root != modelInfo.Model && root.Parent.Object == null && IsNameEquals(root.Name, reference.Name))
        : parentModel.Members.GetMembersOfType(DbObjectType.Database).FirstOrDefault(db => IsNameEquals(db.Name, reference.Name));
      // A false result reports the reference as unresolved.
      return reference.Object != null;
    }
  }
}
