/*
 * After a filegroup model binds, reconciles its default flag with the other filegroups of the same
 * type in its database.
 */
#region Using Directives

using System;
using System.Linq;

using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlFileGroupModelResolver : SqlServerModelResolver
	{
		public SqlFileGroupModelResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.FileGroup; }
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			SetDefaultFilegroup(modelInfo);
			return base.AfterResolve(modelInfo);
		}

		private void SetDefaultFilegroup(BinderModelInfo modelInfo)
		{
			SqlDbFileGroupModel fileGroup = (SqlDbFileGroupModel)modelInfo.Model;

			IDbObjectModel database = fileGroup.Parent.Object;
			// A filegroup that is not yet attached to a database is left unchanged.
			if (database == null)
				return;

			// Memory-optimized filegroups are skipped entirely.
			if (fileGroup.FileGroupType == SqlDbFileGroupType.MemoryOptimized)
				return;

			// Finds the first other filegroup of the same type that is already flagged as default.
			SqlDbFileGroupModel existedDefaultFileGroup = (SqlDbFileGroupModel)database.Members
				.GetMembersOfType(DbObjectType.FileGroup)
				.Where(m =>
					{ 
						SqlDbFileGroupModel targetModel = ((SqlDbFileGroupModel)m);
						return fileGroup != targetModel &&
						targetModel.FileGroupType == fileGroup.FileGroupType &&
						targetModel.IsDefault;
					}).FirstOrDefault();

			// A primary filegroup becomes the default only when no other same-type default exists.
			// A non-primary filegroup flagged as default takes the flag from the existing one. A
			// non-primary filegroup that is not the default changes nothing.
			if (fileGroup.IsPrimary)
                fileGroup.IsDefault = existedDefaultFileGroup == null;
			else if (fileGroup.IsDefault && existedDefaultFileGroup != null)
				existedDefaultFileGroup.IsDefault = false;
		}
	}
}
