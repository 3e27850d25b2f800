/*
 * Base editor for MySQL users and roles that builds the ALTER script. For a principal group it
 * gathers the users of the edited local group and of the object from GetDbObject, then asks the
 * comparison service for a script between the two lists. Any other object falls back to the base
 * script.
 */
namespace Devart.SytaTor.Security.MySql.Editors
{
    using Devart.SytaTor;
    using Devart.SytaTor.Compare;
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.Security;
    using Devart.Shell;
    using Devart.Shell.Common.OptionGroup;
    using System.Collections.Generic;

    internal class MySqlPrincipalSecurityEditor : DbSecurityEditor
    {
        public MySqlPrincipalSecurityEditor(IIocContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// isMinimized selects the minimal synchronization options instead of the full set; without
        /// a comparison service the result is an empty string, not null.
        /// </summary>
        public override string GetCurrentAlterText(bool isMinimized)
        {
            if (base.ComparisonService != null)
            {
                DbPrincipalGroup group = this.localObject as DbPrincipalGroup;
                if (group != null)
                {
                    var source = this.GetGroupUsers(group);
                    // The local copy is passed as source and GetDbObject's object as target; the
                    // cast throws InvalidCastException if that object is not a DbPrincipalGroup.
                    var target = this.GetGroupUsers((DbPrincipalGroup)this.GetDbObject());
                    IComparisonServiceParameters parameters = base.Container.Resolve<IComparisonServiceParameters>();
                    parameters.Options = isMinimized ? base.MinimalSynchronizationOptions : base.SynchronizationOptions;
                    parameters.Source = source;
                    parameters.Target = target;
                    return base.ComparisonService.GetAlterScript(parameters);
                }
                else
                {
                    return base.GetCurrentAlterText(isMinimized);
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// ApplyModifications runs before reading Users so pending edits are in the list; each user
        /// is cast to IDbObject and the group's order is kept.
        /// </summary>
        private List<IDbObject> GetGroupUsers(DbPrincipalGroup source)
        {
            var list = new List<IDbObject>();
            source.ApplyModifications();
            foreach (var principal in source.Users)
            {
                IDbObject o = (IDbObject)principal;
                list.Add(o);
            }
            return list;
        }
    }
}
