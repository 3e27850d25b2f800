/*
 * Registers the SQL Server script object builder and select query analyzer with the container,
 * each mapped to its generic base type.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
    [IocRegistration]
    public class IocModuleRegistration : IIocModuleRegistration
    {
        #region IIocModuleRegistration Members

        public void Register(Shell.IIocContainerBuilder builder)
        {
            builder.Register<SqlScriptObjectBuilder, ScriptObjectBuilder>();
            builder.Register<SqlSelectQueryAnalyzer, SelectQueryAnalyzer>();
        }

        #endregion
    }
}
