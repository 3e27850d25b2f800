/*
 * Provides a base for server readers that turn the rows of a subclass query into object models and
 * group them by type. A subclass supplies the query and the per-row Read; BeforeFetch creates a
 * fresh map of collections, Read is expected to call AddModel for each model, and AfterFetch hands
 * the map to the context. Context must be assigned before a fetch, since AddModel, AfterFetch and
 * the reference helpers all go through it. Other helpers read typed fields, build references
 * scoped to the current database, and search collections from a moving start index.
 */
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal abstract class ServerReaderBase : IServerReader 
	{
		/// <summary>
		/// Created on the first AddDependency call; null means the reader has no dependencies.
		/// </summary>
		List<string> dependencies;
		/// <summary>
		/// Replaced on every BeforeFetch, so AddModel only works after BeforeFetch has run for the
		/// current fetch.
		/// </summary>
		private SortedList<DbObjectType, IDescribeModelCollection> modelCollections;
		private string name;
		private IServerReaderContext context;

		public abstract string GetQuery(string databaseName);
		public abstract void Read(IDataReader reader);

		public ServerReaderBase(string name)
		{
			Name = name;
		}

		[SpecialName]
		protected ILocation GetLocation() { return Context.Parent.Location; }
		[SpecialName]
		protected IPropertiesCache GetPropertiesCache() { return Context.PropertiesCache; }
		public string Name {
			get { return name; }
			private set { name = value; }
		}

		public IServerReaderContext Context {
			get { return context; }
			set { context = value;}
		}
		[SpecialName]
		public IServerInformation GetServerInfo()
		{
			if (Context == null)
				return null;
			return Context.ServerInfo;
		}
		/// <summary>
		/// The read-only wrapper is a view over the live list, so names added later still show up
		/// through an earlier result.
		/// </summary>
		public IList<string> DependsOn {
			get {
				if (dependencies != null) {
					IList<string> result = dependencies.AsReadOnly();
					return result;
				}
				return CollectionUtils.GetEmptyList<string>();
			}
		}

		public void AddDependency(string name)
		{
			if (dependencies == null)
				dependencies = new List<string>();
			dependencies.Add(name);
		}

		public virtual void BeforeFetch()
		{
			modelCollections = new SortedList<DbObjectType, IDescribeModelCollection>();
		}

		public virtual void AfterFetch()
		{
			Context.SetCollection(this, modelCollections);
		}

		/// <summary>
		/// The collection key is the model's own type OR-ed with type1, so models of one type added
		/// with different extra flags land in separate collections.
		/// </summary>
		protected void AddModel(IDbObjectModel model, DbObjectType type1 = null)
		{
			Context.AddModel(model);

			DbObjectType type = model.Type;
			if (type1 != null)
				type |= type1;
			IDescribeModelCollection collection = null;
			if (!modelCollections.TryGetValue(type, out collection))
			{
				collection = new ListModelCollection();
				modelCollections.Add(type, collection);
			}
			collection.Add(model);
		}

		protected IDbObjectReference CreateReferenceAt(string objectName, DbObjectType objectType, string description, ILocation location)
		{
			DbObjectReference reference = new DbObjectReference()
			{
				Description = description,
				Name = objectName,
				Location = location,
				Type = objectType
			};
			// Only database-level object types get a parent, which points at the context's current
			// database and uses the reader's location.
			if (DbObjectType.DatabaseLevelObjects.Contains(objectType))
				reference.Parent = CreateReference(Context.GetDatabaseName(), DbObjectType.Database);
			return reference;
		}

		protected IDbObjectReference CreateReference(string objectName, DbObjectType objectType, string description = null) { return CreateReferenceAt(objectName, objectType, description, GetLocation()); }

		/// <summary>
		/// Returns null when the field is DBNull or an empty string, so callers get no reference
		/// rather than a nameless one.
		/// </summary>
		protected IDbObjectReference CreateReferenceFromField(DbObjectType dbObjectType, string description, IDataReader r, string fieldName)
		{
			string name = GetFieldValue<string>(r, fieldName, null);
			if (string.IsNullOrEmpty(name))
				return null;
			return CreateReference(name, dbObjectType, description);
		}
		protected IDbObjectReference AddReference(IDbObjectModel owner, string name, DbObjectType dbObjectType, string description)
		{
			if (owner == null)
			{
				throw new BindServerModelsException();
			}
			else
			{
				IDbObjectReference reference = CreateReferenceAt(name, dbObjectType, description, owner.Location);
				owner.AddReference(reference);
				return reference;
			}
		}
		/// <summary>
		/// The null-owner check comes before the field is read, so it throws even when the field is
		/// empty; a null reference is returned without being added.
		/// </summary>
		protected IDbObjectReference AddReferenceFromField(IDbObjectModel owner, DbObjectType dbObjectType, string description, IDataReader r, string fieldName)
		{
			if (owner == null)
				throw new BindServerModelsException();

			IDbObjectReference reference = CreateReferenceFromField(dbObjectType, description, r, fieldName);
			if (reference != null)
				owner.AddReference(reference);
			return reference;
		}

		/// <summary>
		/// Convert.ChangeType cannot target a Nullable type, so the underlying type is used
		/// instead: for T = int? and a stored short 5, the value is converted to int 5 and then
		/// cast to int?.
		/// </summary>
		protected static T GetFieldValue<T>(IDataReader r, string fieldName, T defaultValue = default(T))
		{
			int index = r.GetOrdinal(fieldName);

			if (r.IsDBNull(index))
				return defaultValue;

			object value = r.GetValue(index);

			System.Type currentType = typeof(T);

			System.Type nullableType = System.Nullable.GetUnderlyingType(currentType);
			if (nullableType != null)
				currentType = nullableType;

			return (T)System.Convert.ChangeType(value, currentType, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Scans forward from nextIndex and sets nextIndex to the matching position itself, so a
		/// repeated search starts at that same item; with no match it returns null and leaves
		/// nextIndex unchanged.
		/// </summary>
		protected static IDbObjectModel FindModel(IDescribeModelCollection collection, ref int nextIndex, System.Predicate<IDbObjectModel> predicate)
		{
			for (int index = nextIndex; index < collection.Count; index++)
			{
				IDbObjectModel model = collection.Get<IDbObjectModel>(index);
				if (predicate.Invoke(model))
				{
					nextIndex = index;
					return model;
				}
			}
			return null;
		}

		protected static IDbObjectModel FindModelByName(IDescribeModelCollection collection, string name, ref int nextIndex)
		{
			return FindModel(collection, ref nextIndex, (model) => model.Name == name);
		}

		protected static IDbObjectModel FindModelByParent(IDescribeModelCollection collection, string parentName, string name, ref int nextIndex)
		{
			// Parent is only dereferenced for models whose name matches, but those models must
			// have a parent.
			return FindModel(collection, ref nextIndex, (model) => model.Name == name && model.Parent.Name == parentName);
		}

		protected static IDbObjectModel FindModelByRoot(IDescribeModelCollection collection, string rootName, string parentName, string name, ref int nextIndex)
		{
			return FindModel(collection, ref nextIndex, (model) => model.Name == name && model.Parent.Name == parentName && model.Parent.Parent.Name == rootName);
		}
	}
}
