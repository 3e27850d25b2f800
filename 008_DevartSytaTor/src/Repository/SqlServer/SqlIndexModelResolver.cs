/*
 * Binds SQL Server index models (relational, full-text and columnstore) to their columns, keys,
 * catalogs and storage. ResolveReference dispatches on each reference's Description. Unbound
 * column references go to the base column resolver, and the other cases go to helpers that search
 * the parent's or the database's members by name. AfterResolve then fills in derived data:
 * columnstore indexes without columns get every table column, unique indexes mark their columns
 * unique, and system flags are set. Finally storage and partition column come from the parent
 * table or, for views, from the database's default filegroup.
 */
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Repository.SqlServer
{
	class SqlIndexModelResolver : SqlServerModelResolver
	{
		/// <summary>
		/// Descriptions that mark a reference as naming a column of the indexed object;
		/// IsColumnReferences compares against these exactly.
		/// </summary>
		private readonly string[] ColumnIndexReferences = new[] {
			"TargetColumns",
			"PartitionColumn",
			"IncludedColumns",
			"TargetTypeColumns"
		};

		public SqlIndexModelResolver(IIocContainer container, IObjectRepository repository) : base(container, repository)
		{
		}

		public override DbObjectType ModelType
		{
			get { return DbObjectType.Index; }
		}

		protected override bool ResolveReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			// Both helpers run because & does not short-circuit. Each returns true early for an
			// index kind it does not handle.
			if (reference.Description == "Parent")
			{
				// fulltext index column lang and literal key index's parent both description as Parent
				return ResolveRelatedKeyOfIndex(modelInfo) & ResolveFulltextIndexColumnLanguage(modelInfo);
			}
			if (reference.Description == "Index_PrimaryIndex")
			{
				return ResolvePrimaryIndex(modelInfo, reference);
			}
			if (reference.Description == "FullTextCatalog")
			{
				return ResolveFullTextReference(modelInfo, reference);
			}
			// Filegroup references take the same lookup as catalogs. It matches database members
			// of reference.Type by name, and only for full-text indexes.
			if (reference.Description == "Filegroup")
			{
				return ResolveFullTextReference(modelInfo, reference);
			}
			// Column references that are already bound skip the column resolver, because
			// IsColumnReferences requires a null Object.
			if (IsColumnReferences(reference))
			{
				return base.ResolveColumnReferences(modelInfo, reference);
			}
			return base.ResolveReference(modelInfo, reference);
		}

		protected override bool AfterResolve(BinderModelInfo modelInfo)
		{
			SetTableColumns(modelInfo);
			SetUniqueColumns(modelInfo);
			SetSystemIndex(modelInfo);
			// ResolveFilegroup is evaluated even when the base step returns false, so storage is
			// filled in on every pass.
			return base.AfterResolve(modelInfo) & ResolveFilegroup(modelInfo);
		}

		private bool IsColumnReferences(IDbObjectReference reference)
		{
			return reference.Object == null && reference.Type.Contains(DbObjectType.Column) && 
				ColumnIndexReferences.Any(d => d == reference.Description);
		}

		private bool ResolveFulltextIndexColumnLanguage(BinderModelInfo modelInfo)
		{
			SqlFullTextIndexModel ftIndex = modelInfo.Model as SqlFullTextIndexModel;
			if (ftIndex == null)
			{
				return true;
			}
			
			// The database is located from ParentModel. Without it, or without a default full-text
			// language, the result is false.
			var db = (SqlDatabaseModel) GetDatabaseFrom(modelInfo.ParentModel);
			if (db == null || string.IsNullOrEmpty(db.DefaultFulltextLanguage))
			{
				return false;
			}
			string dbDefaultLang = db.DefaultFulltextLanguage;
			for (int i = 0; i < ftIndex.ColumnsDetails.Count; i++)
			{
				FullTextIndexColumnDetails ftcDetails = ftIndex.ColumnsDetails[i];
				// Only columns with no language take the database default; explicitly set
				// languages stay.
				if (string.IsNullOrEmpty(ftcDetails.Language))
				{
					ftcDetails.Language = dbDefaultLang;
				}
			}
			return true;
		}

		private void SetUniqueColumns(BinderModelInfo modelInfo)
		{
			IIndexModel index = (IIndexModel)modelInfo.Model;
			if (!index.IsUnique)
			{
				return;
			}
			// Columns are marked in order, and the first unbound column reference ends the loop.
			// Earlier columns stay marked and later ones are untouched.
			foreach (IDbObjectReference r in index.Columns)
			{
				ColumnModel column = (ColumnModel) r.Object;
				if (column == null)
				{
					return;
				}
				column.IsUnique = true;
			}
		}

		private void SetTableColumns(BinderModelInfo modelInfo)
		{
			SqlColumnstoreIndexModel index = (modelInfo.Model as SqlColumnstoreIndexModel);
			if (index == null)
			{
				return;
			}
			IDbObjectModel table = index.Parent.Object ?? modelInfo.ParentModel;
			if (table == null)
			{
				return;
			}
			// Columns are added only when the index lists none, one TargetColumns reference per
			// Column member of the table. An index with explicit columns keeps them.
			if (!index.Columns.Any())
			{
				foreach (IDbObjectModel column in table.Members.GetMembersOfType(DbObjectType.Column))
				{
					index.AddReference(new DbObjectReference()
					{
						Name = column.Name,
						Description = "TargetColumns",
                        Object = column,
                        Type = column.Type
					});
				}
			}
		}

		private bool ResolveFilegroup(BinderModelInfo modelInfo)
		{
			var index = modelInfo.Model as IDataStorageModel;
			if (index == null)
			{
				return true;
			}
			// an indexed view could have no filegroup reference resolved
			if (index.Parent.Object is SqlViewModel)
			{
				return ResolveViewIndexFilegroup(index);
			}
			// For other parents, Storage and PartitionColumn are copied only when unset, so values
			// on the index win. A parent that is not IDataStorageModel is accepted as is, and an
			// unbound parent returns false.
			if (index.Parent.Object != null)
			{
				IDataStorageModel table = index.Parent.Object as IDataStorageModel;
				if (table == null)
				{
					return true;
				}
				if (index.Storage == null)
				{
					index.Storage = table.FileGroup;
					index.IsDefaultFileGroup = table.IsDefaultFileGroup;
				}
				if (index.PartitionColumn == null)
				{
					index.PartitionColumn = table.PartitionColumn;
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		private bool ResolveViewIndexFilegroup(IDataStorageModel index)
		{
			if (index.Storage != null)
			{
				return true;
			}
			var database = GetDatabaseFrom(index);
			if (database == null)
			{
				return false;
			}
			// The default filegroup is the one flagged IsDefault whose type is not Transactional;
			// if none qualifies, false is returned.
			IDbObjectModel defFilegroup = database.Members.GetMembersOfType(DbObjectType.FileGroup)
					.FirstOrDefault(fg =>
					{
						SqlDbFileGroupModel fgm = (SqlDbFileGroupModel) fg;
						return fgm.IsDefault && fgm.FileGroupType != SqlDbFileGroupType.Transactional;
					});
			if (defFilegroup == null)
			{
				return false;
			}
			// A new Storage reference to that filegroup is built with a parent reference to the
			// database, and the index is flagged as using the default filegroup.
			DbObjectReference rdDefFilegroup = new DbObjectReference {Type = DbObjectType.FileGroup, Object = defFilegroup, Name = defFilegroup.Name, Description = "Storage"};
			rdDefFilegroup.Parent = new DbObjectReference{Name = database.Name, Type = database.Type, Object = database};
			index.Storage = rdDefFilegroup;
			index.IsDefaultFileGroup = true;
			return true;
		}

		private bool ResolveRelatedKeyOfIndex(BinderModelInfo modelInfo)
		{
			IDbObjectModel parent = modelInfo.Model.Parent.Object;
			if (parent == null)
			{
				return false;
			}
			SqlRelationalIndexModel indexModel = modelInfo.Model as SqlRelationalIndexModel;
			// Only an unbound RelatedKey on a relational index needs searching; every other case
			// has nothing to do.
			if (indexModel == null || indexModel.RelatedKey == null || indexModel.RelatedKey.Object != null /*key resolved, nothing to do*/)
			{
				return true;
			}
			// resolve related key of literal key index
			SqlUniqueKeyModel uniqueKey = null;
			// The first UniqueKey member that shares the index's name and has a RelatedIndex
			// reference is taken.
			foreach (SqlUniqueKeyModel key in parent.Members.GetMembersOfType(DbObjectType.UniqueKey))
			{
				if (IsNameEquals(key.Name, indexModel.Name) && key.RelatedIndex != null)
				{
					uniqueKey = key;
					break;
				}
			}
			bool result = true;
			// The assignment inside the condition sets result to whether a key was found, and the
			// links below run only then.
			if (result = uniqueKey != null)
			{
				indexModel.RelatedKey.Object = uniqueKey;
				uniqueKey.RelatedIndex.Object = indexModel;
				// The binding is two-way: the key points at this index and receives the index's
				// TargetColumns references, so both share the same columns.
				foreach (var column in indexModel.References)
				{
					if (column.Description == "TargetColumns")
					{
						uniqueKey.AddReference(column);
					}
				}
			}
			return result; // to restart
		}

		private bool ResolvePrimaryIndex(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			IDbObjectModel model = modelInfo.Model;
			IDbObjectModel parent = model.Parent.Object ?? modelInfo.ParentModel;
			// With no known parent, the reference is left unbound but reported as resolved.
			if (parent == null)
			{
				return true;
			}
			string name = reference.Name;
			foreach (IDbObjectModel index in parent.Members.GetMembersOfType(DbObjectType.Index))
			{
				if (IsNameEquals(name, index.Name))
				{
					reference.Object = index;
					return true;
				}
			}
			return false;
		}

		private bool ResolveFullTextReference(BinderModelInfo modelInfo, IDbObjectReference reference)
		{
			SqlFullTextIndexModel fullTextIdx = modelInfo.Model as SqlFullTextIndexModel;
			// Non-full-text indexes and references that are already bound return true at once.
			if (fullTextIdx == null || reference.Object != null)
			{
				return true;
			}
			DatabaseModel db = GetDatabaseFrom(fullTextIdx);
			if (db == null)
			{
				return false;
			}
			IDbObjectModel ftCatalog = db.Members.GetMembersOfType(reference.Type)
				.Where(member => IsNameEquals(member.Name, reference.Name)).FirstOrDefault();
			if (ftCatalog != null)
			{
				reference.Object = ftCatalog;
			}
			return reference.Object != null;
		}

		private void SetSystemIndex(BinderModelInfo modelInfo)
		{
			SqlIndexModel index = (modelInfo.Model as SqlIndexModel);	
			SqlTableModel table = modelInfo.ParentModel as SqlTableModel;
			if (table != null && table.IsFileTable)
			{
				modelInfo.Model.IsSystem = true;
			}
			// set statistics_no_recompute on
			if (index != null && index.IsSystem && table != null && table.MemoryOptimization)
			{
				// Index and modelInfo.Model are the same object, so the FileTable IsSystem flag
				// set above also counts in this check.
				index.StatisticsNoRecompute = true;
			}
		}

	}
}
