/*
 * After a database file model binds, turns a relative file name into a path under the default data
 * location of the server given at construction.
 */
#region Using Directives

using System;
using System.IO;

using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlDatabaseFileModelResolver : SqlServerModelResolver
	{
		private IDbObjectModel initialServer;

		public SqlDatabaseFileModelResolver(IIocContainer container, IObjectRepository repository, IDbObjectModel initialServer)
			: base(container, repository)
		{
			this.initialServer = initialServer;
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.DatabaseFile; }
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			SetFileFullName(modelInfo);
			return base.AfterResolve(modelInfo);
		}

		private void SetFileFullName(BinderModelInfo modelInfo)
		{

			SqlDbFileModel file = (SqlDbFileModel)modelInfo.Model;
			// When no server was given, the step does nothing.
			ServerModel srv = (ServerModel)initialServer;
			// Rooted names and a blank default location leave FileName unchanged; for example
			// "db.mdf" with location "C:\Data" becomes "C:\Data\db.mdf".
			if (srv != null && !Path.IsPathRooted(file.FileName) && !String.IsNullOrWhiteSpace(srv.DefaultDataLocation))
				file.FileName = Path.Combine(srv.DefaultDataLocation, file.FileName);
		}

	}
}
