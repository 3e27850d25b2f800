/*
 * Binds indexes of several kinds to their table or view, their columns, their storage and a
 * related key. ResolveReference dispatches on the reference description: "Parent" pairs the index
 * with a same-named unique key and fills full-text column languages. Primary-index and storage
 * references are looked up by name, column references go to the base column resolver, and
 * everything else goes to the base. AfterResolve then fills columns for an empty columnstore
 * index, marks the columns of a unique index unique, flags indexes on file tables as system, and
 * fills storage from the table or the default filegroup.
 */
using System.Linq;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
    internal class IndexBinder : DbObjectModelBinder
    {
        /// <summary>
        /// Descriptions that mark a reference as pointing at index columns; only unresolved,
        /// Column-typed references with one of these go to ResolveColumnReferences.
        /// </summary>
        readonly string[] ColumnRefDescriptions
            = new string[] { "TargetColumns", "PartitionColumn", "IncludedColumns", "TargetTypeColumns" };

        #region ..ctor
        public IndexBinder(IIocContainer c, IObjectRepository d) : base(c, d)
        {
        }
        #endregion

        #region DbObjectModelBinder
        public override DbObjectType ModelType
        {
            get { return DbObjectType.Index; }
        }
        #endregion

        #region IModelMetadataBinder members
        protected override bool ResolveReference(BinderModelInfo dto, IDbObjectReference reference)
        {
            if (reference.Description == "Parent")
                return BindParentStorage(dto) & BindLanguageOfFTIndexColumns(dto);

            if (reference.Description == "Index_PrimaryIndex")
                return BindPrimaryIndex(dto, reference);

            // Full-text catalog and filegroup references share one lookup by name among the
            // database's members.
            if (reference.Description == "FullTextCatalog")
                return BindConstraintToStorageObject(dto, reference);

            if (reference.Description == "Filegroup")
                return BindConstraintToStorageObject(dto, reference);

            if (IsColumnReference(reference))
                return base.ResolveColumnReferences(dto, reference);

            return base.ResolveReference(dto, reference);
        }

        protected override bool AfterResolve(BinderModelInfo dto)
        {
            // These three steps report nothing, so only the base result and CheckIsSearchable
            // decide the return value, and the & evaluates both.
            BindHashBucket(dto);
            BindIsUnique(dto);
            DoFilesystemCheck(dto);

            return base.AfterResolve(dto) & CheckIsSearchable(dto);
        }
        #endregion

        #region Private
        private bool IsColumnReference(IDbObjectReference reference)
        {
            return reference.Object == null
                && reference.Type.Contains(DbObjectType.Column)
                && ColumnRefDescriptions.Any(d => d == reference.Description);
        }
        private bool BindLanguageOfFTIndexColumns(BinderModelInfo dto)
        {
            // Indexes that are not full-text pass; a full-text index fails when its database is
            // missing or has no default full-text language.
            var model = dto.Model as SqlFullTextIndexModel;

            if (model == null)
                return true;

            var database = (SqlDatabaseModel)GetDatabaseFrom(dto.ParentModel);

            if (database == null || string.IsNullOrEmpty(database.DefaultFulltextLanguage))
                return false;

            string defaultLanguage = database.DefaultFulltextLanguage;

            // Only columns with an empty Language get the database default; languages already set
            // are kept.
            for (int i = 0; i < model.ColumnsDetails.Count; i++)
            {
                FullTextIndexColumnDetails cm = model.ColumnsDetails[i];

                if (string.IsNullOrEmpty(cm.Language))
                    cm.Language = defaultLanguage;
            }

            return true;
        }

        private void BindIsUnique(BinderModelInfo dto)
        {
            var model = (IIndexModel)dto.Model;

            if (model.IsUnique)
            {
                // The loop stops at the first unresolved column, so columns before it stay marked
                // unique and later ones are left as they were.
                foreach (var columnReference in model.Columns)
                {
                    var columnModel = (ColumnModel)columnReference.Object;
                    if (columnModel == null)
                        return;

                    columnModel.IsUnique = true;
                }
            }
        }
        private void BindHashBucket(BinderModelInfo dto)
        {
            var model = dto.Model as SqlColumnstoreIndexModel;
            if (model == null)
                return;

            // The parent reference's object is preferred, with the dto's parent model as the
            // fallback.
            var parent = model.Parent.Object ?? dto.ParentModel;
            if (parent == null)
                return;

            // A columnstore index with no columns gets a TargetColumns reference to every column
            // of its parent.
            if (model.Columns.Any() == false)
            {
                foreach (var member in parent.Members.GetMembersOfType(DbObjectType.Column))
                {
                    model.AddReference(new DbObjectReference()
                    {
                        Name = member.Name,
                        Description = "TargetColumns",
                        Object = member,
                        Type = member.Type
                    });
                }
            }
        }
        private void DoFilesystemCheck(BinderModelInfo dto)
        {
            var model = dto.Model as SqlIndexModel;
            var tableModel = dto.ParentModel as SqlTableModel;

            // The file-table step runs first, so an index it marks as system also counts as system
            // in the memory-optimization check below.
            if (tableModel != null && tableModel.IsFileTable)
                dto.Model.IsSystem = true;

            if (model != null && model.IsSystem && tableModel != null && tableModel.MemoryOptimization)
                model.StatisticsNoRecompute = true;
        }
        private bool CheckIsSearchable(BinderModelInfo dto)
        {
            // Models that are not data-storage models pass; an index whose parent reference has no
            // resolved object fails.
            var model = dto.Model as IDataStorageModel;

            if (model == null)
                return true;

            // Indexes on views take the database's default filegroup; other indexes inherit
            // storage from their table when they have none.
            if (((IDbObjectModel)model).Parent.Object is SqlViewModel)
                return BindIndexOnViewStorage(model);
            else if (((IDbObjectModel)model).Parent.Object != null)
            {
                var tableModel = (((IDbObjectModel)model).Parent.Object) as IDataStorageModel;

                if (tableModel == null)
                    return true;

                // Storage, the default-filegroup flag and, if still unset, the partition column
                // are copied from the table only when the index has no storage of its own.
                if (model.Storage == null)
                {
                    model.Storage = ((IFileGroupReferencedModel)tableModel).FileGroup;
                    model.IsDefaultFileGroup = tableModel.IsDefaultFileGroup;

                    if (model.PartitionColumn == null)
                        model.PartitionColumn = tableModel.PartitionColumn;
                }
            }
            else
                return false;

            return true;
        }
        private bool BindIndexOnViewStorage(IDataStorageModel model)
        {
            // Existing storage is kept. Otherwise the database's default filegroup that is not a
            // FILESTREAM filegroup is chosen, and if there is none the method returns false.
            if (model.Storage != null)
                return true;

            var db = (DatabaseModel)GetDatabaseFrom((IDbObjectModel)model);

            if (db == null)
                return false;

            var fileGroup = db.Members.GetMembersOfType(DbObjectType.FileGroup).FirstOrDefault(fg =>
            {
                var fileGroupModel = (SqlDbFileGroupModel)fg;

                return fileGroupModel.IsDefault && fileGroupModel.FileGroupType != SqlDbFileGroupType.FileStreamFileGroup;
            });


            if (fileGroup == null)
                return false;

            // The new storage reference nests a Parent reference to the database next to the
            // filegroup itself.
            var dbRef = new DbObjectReference()
            {
                Type = DbObjectType.FileGroup,
                Object = fileGroup,
                Name = fileGroup.Name,
                Description = "Storage",
                Parent = new DbObjectReference
                { 
                    Name = db.Name,
                    Type = db.Type,
                    Object = db
                }
            };

            model.Storage = dbRef;
            model.IsDefaultFileGroup = true;
            return true;
        }
        private bool BindParentStorage(BinderModelInfo dto)
        {
            // Fails when the parent object is unresolved; indexes that are not relational, have no
            // RelatedKey, or whose key is already bound pass without change.
            var parentModel = dto.Model.Parent.Object;
            if (parentModel == null)
                return false;

            var imodel = dto.Model as SqlRelationalIndexModel;
            if (imodel == null || imodel.RelatedKey == null || imodel.RelatedKey.Object != null)
                return true;

            SqlUniqueKeyModel pk = null;

            // The first unique key with the same name as the index and a RelatedIndex is taken;
            // the foreach cast expects every UniqueKey member to be a SqlUniqueKeyModel.
            foreach (SqlUniqueKeyModel model in parentModel.Members.GetMembersOfType(DbObjectType.UniqueKey))
            {
                if (IsNameEquals(model.Name, imodel.Name) && model.RelatedIndex != null)
                {
                    pk = model;
                    break;
                }
            }

            var testResult = true;

            // The assignment inside the condition sets testResult to whether a key was found. When
            // one is found, key and index point at each other, and the index's TargetColumns
            // references are added to the key.
            if (testResult = pk != null)
            {
                imodel.RelatedKey.Object = pk;
                pk.RelatedIndex.Object = imodel;

                foreach (IDbObjectReference reference in imodel.References)
                {
                    if (reference.Description == "TargetColumns")
                        pk.AddReference(reference);
                }
            }

            return testResult;
        }

        private bool BindPrimaryIndex(BinderModelInfo dto, IDbObjectReference reference)
        {
            // Searches the parent's indexes for the referenced name; with no parent available it
            // returns true without binding anything.
            var model = dto.Model.Parent.Object ?? dto.ParentModel;
            if (model == null)
                return true;

            var indexName = reference.Name;

            foreach (var member in model.Members.GetMembersOfType(DbObjectType.Index))
            {
                if (IsNameEquals(indexName, member.Name))
                {
                    reference.Object = member;
                    return true;
                }
            }

            return false;
        }

        private bool BindConstraintToStorageObject(BinderModelInfo dto, IDbObjectReference reference)
        {
            var model = dto.Model as SqlFullTextIndexModel;

            // Only full-text indexes with an unresolved reference are searched; the reference's
            // own type selects which database members are compared by name.
            if (model == null || reference.Object != null)
                return true;

            var database = (DatabaseModel)GetDatabaseFrom(model);

            if (database == null)
                return false;

            var member = database.Members.GetMembersOfType(reference.Type)
                .Where(m => IsNameEquals(m.Name, reference.Name)).FirstOrDefault();

            if (member != null)
                reference.Object = member;

            // Returns whether the reference now has an object, so an unmatched name makes the
            // method fail.
            return reference.Object != null;
        }
        #endregion
    }
}
