/*
 * Plugs the Oracle object builder into the shared script provider. The base ScriptProvider asks
 * CreateScriptObjectBuilder for a builder, and this override supplies the Oracle one, built on the
 * provider's IoC container.
 */
#region Using Statements

using System.ComponentModel.Design;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.DbObjectModels.Oracle.Keywords;
using Devart.SytaTor.ScriptSupport.Views;
using Devart.Shell;
using Devart.Shell.Core.Services;
using Devart.ScriptSupport.VisualUI.DetailsWindow;
using Devart.SytaTor.DbObjectModels.Oracle.DetailsInfo;
using Devart.SytaTor.DbObjectModels.Oracle.Exceptions;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Repository.Oracle;

#endregion

namespace Devart.SytaTor.ScriptSupport
{
	#region Class OracleScriptProvider

	public class OracleScriptProvider : ScriptProvider
	{
		#region Constructors

		public OracleScriptProvider(IIocContainer iocContainer)
			: base(iocContainer)
		{
		}

		#endregion

		#region Methods

		#region Protected methods

		/// <summary>
		/// Each call builds a new builder, passing the given repository options along with the
		/// container.
		/// </summary>
		protected override ScriptObjectBuilder CreateScriptObjectBuilder(RepositoryOptions repositoryOptions)
		{
			return new OracleScriptObjectBuilder(IocContainer, repositoryOptions);
		}
		#endregion

		#endregion
	}

	#endregion
}
