/*
 * Context for securable objects that offers tables, views, routines, synonyms, user, table and CLR
 * types, and users and roles, all under a database owner.
 */
using Antlr3.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class SecurableContext : CodeContext
    {
        #region Constructors

        /// <summary>
        /// This set is static and shared by every instance, so it is built once.
        /// </summary>
        private static readonly BitSet ContextTypes = DeclarationType.Table | DeclarationType.View | DeclarationType.Procedure
            | DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.UserDataType
            | DeclarationType.UserTableType | DeclarationType.ClrDataType | DeclarationType.User | DeclarationType.Role | DeclarationType.ApplicationRole;
            
        public SecurableContext(string name)
            : base(name, ContextTypes, DeclarationType.Database)
        {
        }
        #endregion
    }
}
