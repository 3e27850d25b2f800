/*
 * The MySQL security editor. When the edited object is a role, it builds the alter script by
 * comparing the role's member users in the edited copy with those of the object that GetDbObject
 * returns, using options chosen by the synchronizeOptions flag. Any other object goes to the base
 * implementation. Without a comparison service, the script is an empty string.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace Devart.SytaTor.MySql.Security.Design
{
  internal class MySqlSecurityEditor : DbSecurityEditor
  {
    public MySqlSecurityEditor(Devart.Shell.IIocContainer container)
      : base(container)
    {
    }

    public override string GetCurrentAlterText(bool synchronizeOptions)
    {
      if (ComparisonService != null)
      {
        DbPrincipalGroup role = LocalObject as DbPrincipalGroup;
        if (role != null)
        {
          List<Devart.SytaTor.IDbObject> source = this.GetUsers(role);
          // The edited local role is the source; the object from GetDbObject is the target and
          // must also be a DbPrincipalGroup.
          List<Devart.SytaTor.IDbObject> target = this.GetUsers((DbPrincipalGroup) this.GetDbObject());

          var p = Container.Resolve<IComparisonServiceParameters>();
          // Passing true selects the minimal option set.
          p.Options
            = synchronizeOptions
              ? MinimalSynchronizationOptions
              : SynchronizationOptions;
          p.Source = source;
          p.Target = target;
          return ComparisonService.GetAlterScript(p);
        }
        else
          return base.GetCurrentAlterText(synchronizeOptions);
      }
      else
        return string.Empty;
    }

    private List<Devart.SytaTor.IDbObject> GetUsers(DbPrincipalGroup role)
    {
      List<Devart.SytaTor.IDbObject> users = new List<Devart.SytaTor.IDbObject>();
      // ApplyModifications is called on each role before its Users are read.
      role.ApplyModifications();
      foreach (IDbPrincipal user in role.Users)
      {
        // Every principal must also implement IDbObject, or this cast throws.
        Devart.SytaTor.IDbObject dbObject = (Devart.SytaTor.IDbObject)user;
        users.Add(dbObject);
      }
      return users;
    }
  }
}
