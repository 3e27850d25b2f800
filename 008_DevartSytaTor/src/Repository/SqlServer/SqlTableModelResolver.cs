/*
 * Resolves table and storage models. A partition-column reference is matched by name against the
 * storage's own columns. After binding, a missing storage reference is filled with the default
 * filegroup of the database two levels up. Because column models use a subclass of this resolver,
 * the same step also runs for columns: FileStream, TextImageTable or Storage is chosen from the
 * column's type. All other references go to the base resolver.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;

using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels.SqlServer;

#endregion

namespace Devart.SytaTor.Repository.SqlServer
{
	internal class SqlTableModelResolver : SqlServerModelResolver
	{
		public SqlTableModelResolver(IIocContainer container, IObjectRepository repository)
			: base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Table; }
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			IDataStorageModel storage = modelInfo.Model as IDataStorageModel;
			// Only the storage's own PartitionColumn reference instance is handled here.
			if (storage != null && storage.PartitionColumn != null && reference == storage.PartitionColumn)
			{
				return ResolvePartitionColumn(storage);
			}

			return base.ResolveReference(modelInfo, reference);
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			// The non-short-circuit & makes the base step run even when the filegroup step fails;
			// the result is true only when both succeed.
			return ResolveTableDefaultFilegroup(modelInfo) & base.AfterResolve(modelInfo);
		}

		private bool ResolvePartitionColumn(IDataStorageModel storage)
		{
			// The first column whose name matches wins; with no match the reference stays
			// unresolved.
			foreach (IDbObjectModel column in storage.Members.GetMembersOfType(DbObjectType.Column))
			{
				if (IsNameEquals(column.Name, storage.PartitionColumn.Name))
				{
					storage.PartitionColumn.Object = column;
					return true;
				}
			}

			return false;
		}


        private bool ResolveTableDefaultFilegroup(BinderModelInfo modelInfo)
        {
            IDbObjectModel parentModel = modelInfo.ParentModel;
            // Models without a parent, or under a table-type parameter, need no filegroup, and
            // this counts as success.
            if (parentModel == null || parentModel.Type == DbObjectType.Parameter)
                return true;

            IDbObjectModel model = modelInfo.Model;
            SqlColumnModel sqlColumnModel = model as SqlColumnModel;
            // The variable database holds the object that receives the storage reference: a
            // column's parent, or the table itself.
            IDbObjectModel database = sqlColumnModel != null ? sqlColumnModel.Parent.Object :
                                      ((SqlTableModel)model);

            if (database == null)
                return false;

            string storageId;
            if (sqlColumnModel != null && sqlColumnModel.DataType != null)
            {
                var targetTypeModel = sqlColumnModel.DataType.Object as IDataTypeModel;
                // A column whose data type is not resolved to a type model fails the step.
                if (targetTypeModel == null)
                    return false;

                // A FILESTREAM column is flagged IsFilestream and is varbinary with Length -1.
                bool isFilestreamColumn = sqlColumnModel.IsFilestream &&
                                          IsNameEquals(targetTypeModel.Name, "varbinary") &&
                                          targetTypeModel.Length == -1;

                // text, ntext, image and xml always count, while varchar, nvarchar and varbinary
                // count only with Length -1; for example nvarchar(-1) gives TextImageTable, and
                // nvarchar(50) gives Storage.
                bool isTextImageColumn = CheckTypeName(targetTypeModel, "text", "ntext", "image", "xml") ||
                                         ((CheckTypeName(targetTypeModel, "varchar", "nvarchar", "varbinary") &&
                                           targetTypeModel.Length == -1));
                storageId = isFilestreamColumn
                                ? "FileStream"
                                : (isTextImageColumn ? "TextImageTable" : "Storage");
            }
            else
                storageId = "Storage";

            // An existing reference with this description means the filegroup is already set, so
            // nothing is added.
            if (database.GetReference(storageId) != null)
                return true;

            // The database that owns the filegroups is two parent levels above the reference
            // holder; a missing level fails the step.
            IDbObjectModel placingDatabase = database.Parent.Object == null ? null : database.Parent.Object.Parent.Object;
            if (placingDatabase == null)
                return false;

            // FileStream storage needs a default FILESTREAM filegroup; the other storage kinds
            // need a default filegroup of any other type.
            IDbObjectModel defaultFileGroup = placingDatabase.Members
                                                             .GetMembersOfType(DbObjectType.FileGroup)
                                                             .FirstOrDefault(fg =>
                                                                             {
                                                                                 var fileGroup = (SqlDbFileGroupModel)fg;

                                                                                 return fileGroup.IsDefault &&
                                                                                        ((storageId != "FileStream" &&
                                                                                          fileGroup.FileGroupType != SqlDbFileGroupType.FileStream) ||
                                                                                         (storageId == "FileStream" &&
                                                                                          fileGroup.FileGroupType == SqlDbFileGroupType.FileStream));
                                                                             });

            if (defaultFileGroup == null)
                return false;

            // The description is set to storageId so that the lookup above finds this reference on
            // any later pass instead of adding it again.
            var reference = new DbObjectReference
                            {
                                Type = DbObjectType.FileGroup,
                                Object = defaultFileGroup,
                                Name = defaultFileGroup.Name,
                                Description = storageId
                            };
            reference.Parent = new DbObjectReference
                               {
                                   Name = placingDatabase.Name,
                                   Type = placingDatabase.Type,
                                   Object = placingDatabase
                               };

            database.AddReference(reference);
            return true;
        }
	}
}
