/*
 * Keeps database object models in memory: root objects in one set, and for each root UID a set of
 * the non-root objects that belong to it. Fill and LoadUp ask Mapper for models and then allocate
 * them. Roots go into the root set and other models into their RootUID's table after UIDs are
 * filled in, with duplicates dropped. The binder then binds them inside one StartGroup/FinishGroup
 * pair. The async variants queue the same work on a one-task-at-a-time factory, and syncRoot
 * guards the shared collections. Mapper must be set before Fill, LoadUp or Update is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Cache;
using Devart.Shell.Common;
using System.Threading.Tasks.Schedulers;
using Devart.Shell;

namespace Devart.SytaTor.Repository
{
	public class DbObjectRepository : IObjectRepository, IDisposable
	{
		/// <summary>
		/// Each value holds the non-root models whose RootUID equals the key, so GetObject can
		/// search every root's table after the root set.
		/// </summary>
		private readonly SortedDictionary<string/*root uid*/, DbObjectSet> rootMemberTables = new SortedDictionary<string, DbObjectSet>();

		private readonly DbObjectSet rootObjects;
		private readonly IDbObjectBinder binder;
		private readonly IDbObjectUIDGenerator uidGenerator;
		private readonly IDbObjectSourceConnection connection;
		private readonly ISchemaObjectNameConverter nameConverter;
		/// <summary>
		/// Passed to every Mapper load. Dispose disposes it and sets it to null, which makes a
		/// second Dispose do nothing.
		/// </summary>
		private IPropertiesCache cache;
		private RepositoryOptions options;
        /// <summary>
        /// Its scheduler allows one task at a time, so a long FillAsync delays any later
        /// GetMembersAsync, LoadUpAsync or UpdateAsync until it finishes.
        /// </summary>
        private TaskFactory factory;
		private object syncRoot = new object();

		public DbObjectRepository(IIocContainer container, RepositoryOptions options)
		{
			this.options = options;
			connection = options.Connection;
			// The binder is resolved with this repository and the connection's initial server. It
			// decides which types are roots and performs binding.
			binder = container.Resolve<IDbObjectBinder>(this, connection.InitialServer);
			uidGenerator = container.Resolve<IDbObjectUIDGenerator>();
			nameConverter = container.Resolve<ISchemaObjectNameConverter>();

			rootObjects = new DbObjectSet(nameConverter);
			cache = new MemoryMappedFilesCache();
            var scheduler = new LimitedConcurrencyLevelTaskScheduler(1);
			factory = new TaskFactory(scheduler);          
        }

		#region IObjectRepository Members

		public IObjectMapper Mapper
		{ get; set; }

		/// <summary>
		/// If the reference does not resolve, a fresh empty list is returned. If the root's
		/// LoadUpMask includes the requested type, the members are loaded synchronously on the
		/// calling thread before the mask filter is applied.
		/// </summary>
		public IList<IDbObjectModel> GetMembers(IDbObjectReference reference, DbObjectType type)
		{
			var list = new List<IDbObjectModel>();
			var root = Resolve(reference);
			if (root == null)
				return list;
			
			if (root.Members.LoadUpMask.Contains(type))
			{
				var models = new List<ModelLoadUpInfo>() { new ModelLoadUpInfo(root) };
				LoadUp(models);
			}

			return root.Members.GetMembersByMask(type);
		}

        /// <summary>
        /// Only OperationCanceledException is wrapped in RepositoryException; any other exception
        /// reaches the caller unchanged.
        /// </summary>
        public async Task<IList<IDbObjectModel>> GetMembersAsync(IDbObjectReference reference, DbObjectType type)
        {
            try
            {
                return await factory.StartNew(() =>
                {
                    return GetMembers(reference, type); ;
                });
            }
            catch (OperationCanceledException ex)
            {
                throw new RepositoryException("Describe members was cancelled due to inner exception!", ex);
            }
        }

		/// <summary>
		/// The root set is searched first, then each member table in key order, and the first hit
		/// wins. The result is null when no table holds the UID.
		/// </summary>
		public IDbObjectModel GetObject(string uid)
		{
            lock (syncRoot)
            {
                var created = rootObjects.GetObject(uid);
                if (created == null)
                {
                    foreach (var descriptions in rootMemberTables.Values)
                    {
                        created = descriptions.GetObject(uid);
                        if (created != null)
                        {
                            break;
                        }
                    }

                }
                return created;
            }
		}

		/// <summary>
		/// A copy is returned, so callers such as Update can remove items from it without touching
		/// the repository. The list is empty when there is no entry for the type.
		/// </summary>
		public IList<IDbObjectModel> GetRootObjects(DbObjectType type)
		{
            lock (syncRoot)
            {
                IList<IDbObjectModel> objects = null;

                var result = rootObjects.GetObjects(type).TryGetValue(type, out objects)
                    ? new List<IDbObjectModel>(objects)
                    : new List<IDbObjectModel>(0);

                return result;
            }
		}

		public void Fill(IProgress progress = null)
		{
			LoadRepository(progress);
		}

		/// <summary>
		/// Without progress, the parameterless LoadRepository is queued. With progress, the
		/// caller's progress is wrapped so that loading, allocation and binding report as weighted
		/// stages.
		/// </summary>
		public async Task FillAsync(IProgress progress = null)
		{
			if (progress == null)
				await factory.StartNew(LoadRepository);
			else
			{
				progress = new RepositoryFillingProgress(progress);
				await factory.StartNew(LoadRepository, progress);
			}
		}

		public void LoadUp(IList<ModelLoadUpInfo> info)
		{
			LoadUpRepository(info);
		}

		/// <summary>
		/// The state is either the bare list or a tuple of list and progress, and LoadUpRepository
		/// unpacks both forms.
		/// </summary>
		public async Task LoadUpAsync(IList<ModelLoadUpInfo> info, IProgress progress = null)
		{
			try
			{
				if (progress == null)
					await factory.StartNew(LoadUpRepository, info);
				else
				{
					progress = new RepositoryFillingProgress(progress);
					await factory.StartNew(LoadUpRepository, new Tuple<IList<ModelLoadUpInfo>, IProgress>(info, progress));
				}
			}
			catch (OperationCanceledException ex)
			{
				throw new RepositoryException(String.Format("Failed to LoadUp Repository!"), ex);
			}
		}

		/// <summary>
		/// A reference that is also a sequence of references acts as a list of alternatives. Each
		/// is tried in order, and the first one that resolves is stored on the outer reference.
		/// </summary>
		public IDbObjectModel Resolve(IDbObjectReference reference)
		{
			var seria = reference as IEnumerable<IDbObjectReference>;
			if (seria != null)
			{
				IDbObjectModel resolved = null;
				foreach (var rf in seria)
				{
					resolved = InnerResolveReference(rf);
					if (resolved != null)
						break;
				}
				reference.Object = resolved;
				return resolved;
			}
			else
			{
				return InnerResolveReference(reference);
			}
		}

		/// <summary>
		/// Everything is reloaded and compared by UID, per type, against the current roots of that
		/// type. For example, existing A and B and loaded B and C give Created C, Updated B
		/// (changed in place) and Deleted A. An empty load changes nothing and returns an empty
		/// result. Deleted roots are removed, Created models are allocated and bound, and Updated
		/// ones are rebound as roots.
		/// </summary>
		public IUpdateResult Update(IDbObjectModel model)
		{
			if (model.Type != DbObjectType.Server)
				throw new NotImplementedException("Update is supported only for server now!");
           
			var loadedModels = Mapper.Load(cache, options, null);
			var result = new UpdateResult();
			if (loadedModels.Count > 0)
			{
				foreach (var byKind in loadedModels.Where(f => f.Type != DbObjectType.Server).GroupBy(f => f.Type))
				{
					var existed = GetRootObjects(byKind.Key);
					foreach (var loaded in byKind)
					{
						var exist = GetObject(loaded.UID);
						if (exist == null)
						{
							result.Created.Add(loaded);
						}
						else
						{
							exist.UpdateFrom(loaded);
							result.Updated.Add(exist);
							existed.Remove(exist);
						}
					}

					result.Deleted.AddRange(existed);
				}

				foreach (var obj in result.Deleted)
				{
					RemoveRoot(obj);
				}

				ProcessModels(new List<IDbObjectModel>(result.Created), null);
				BindModels(new List<IDbObjectModel>(), result.Updated, options, null);
			}
			return result;
		}

        public async Task<IUpdateResult> UpdateAsync(IDbObjectModel model)
        {
            return await factory.StartNew(() =>
            {
                return Update(model);
            });         
        }

		#endregion

		private class UpdateResult : IUpdateResult
		{
			public UpdateResult()
			{
				Updated = new List<IDbObjectModel>();
				Created = new List<IDbObjectModel>();
				Deleted = new List<IDbObjectModel>();
			}
			public List<IDbObjectModel> Updated
			{ get; private set; }

			public List<IDbObjectModel> Created
			{ get; private set; }

			public List<IDbObjectModel> Deleted
			{ get; private set; }
		}

		/// <summary>
		/// Recursive: every member of this root's table is passed to RemoveRoot, which drops any
		/// table keyed by that member's UID and its entry in the root set. The root's own table is
		/// removed after the loop.
		/// </summary>
		private void RemoveRoot(IDbObjectModel rootObject)
		{
			DbObjectSet members;
			if (this.rootMemberTables.TryGetValue(rootObject.UID, out members))
			{
				foreach (var mbr in members)
				{
					RemoveRoot(mbr.Value);
				}
				this.rootMemberTables.Remove(rootObject.UID);
			}
			this.rootObjects.Remove(rootObject.UID);
		}

		/// <summary>
		/// A cached Object short-circuits the lookup. Whatever is found, including null, is stored
		/// back on the reference, so a failed lookup is tried again on the next call.
		/// </summary>
		private IDbObjectModel InnerResolveReference(IDbObjectReference reference)
		{
			if (reference.Object != null)
				return reference.Object;
           
			IDbObjectModel resolved = null;
			if (reference.Parent == null)
			{
				// Without a parent, root types are searched by name among the roots. Other types
				// are searched among the members of the root whose UID is the empty string.
				resolved = binder.IsRoot(reference.Type)
					? FindRoot(reference)
					: FindMember(rootObjects.GetObject(string.Empty), reference);

			}
			else
			{
				// Parents resolve recursively, so a chain is resolved from the top down and every
				// level caches its result.
				var parent = Resolve(reference.Parent);
				if (parent != null)
					resolved = FindMember(parent, reference);
			}
			reference.Object = resolved;
			return resolved;
		}

		private IDbObjectModel FindRoot(IDbObjectReference reference)
		{
			// When several roots match the name and type, only the first is returned.
			var list = rootObjects.FindObjects(null, reference.Name, null, reference.Type);
			if (list != null && list.Count > 0)
				return list[0];
			return null;
		}

		private IDbObjectModel FindMember(IDbObjectModel parent, IDbObjectReference reference)
		{
			if (parent == null)
				return null;
			// The first member whose name gives 0 from CompareUnquoted is returned.
			foreach (var item in parent.Members.GetMembersByMask(reference.Type))
			{
				if (nameConverter.CompareUnquoted(item.Name, reference.Name) == 0)
					return item;
			}

			return null;
		}

		/// <summary>
		/// Clear(false) empties both collections and keeps the cache. Clear(true) also disposes the
		/// cache, and the ternary then always stores null.
		/// </summary>
		private void Clear(bool disposing)
		{
            lock(syncRoot)
            {
                rootObjects.ClearAll();
                rootMemberTables.Clear();

                if (disposing)
                {
                    cache.Dispose();
                    cache = disposing ? null : new MemoryMappedFilesCache();
                }
            }
		}

        #region IDisposable Members

        public void Dispose()
		{
			if (cache != null)
				Clear(true);
		}

        #endregion

        /// <summary>
        /// Each of UID, ParentUID and RootUID is generated only when it is empty, so values set
        /// earlier are kept.
        /// </summary>
        private void GenerateUid(IDbObjectModel model)
		{
			if (String.IsNullOrEmpty(model.UID))
			{
				model.UID = uidGenerator.Generate(model);
			}

			if (String.IsNullOrEmpty(model.ParentUID))
			{
				model.ParentUID = uidGenerator.Generate(model.Parent);
			}
			if (String.IsNullOrEmpty(model.RootUID))
			{
                // The parent chain is walked to the first ancestor the binder treats as a root.
                // For a column under a table under a root schema, RootUID becomes the schema's
                // UID. Without such an ancestor, RootUID falls back to ParentUID.
                var root = model.Parent;
				while (root != null && !binder.IsRoot(root.Type))
					root = root.Parent;

				model.RootUID = root == null ? model.ParentUID : uidGenerator.Generate(root);
			}
		}

		/// <summary>
		/// Returns false when AddObject gives back an instance other than this model; AllocateModel
		/// treats that as a duplicate. The exception fires only for a model whose parent exists and
		/// is not a Server.
		/// </summary>
		private bool ProcessObject(IDbObjectModel model)
		{
			GenerateUid(model);
            if(model.Parent!=null && model.Parent.Type != DbObjectType.Server && String.IsNullOrEmpty(model.RootUID))
                throw new ArgumentException("The Root UID of object model can not be null or empty.");

            lock (syncRoot)
            {
                DbObjectSet container;
                // A root's member table is created when the first model for that root arrives.
                if (!rootMemberTables.TryGetValue(model.RootUID, out container))
                {
                    container = new DbObjectSet(nameConverter);
                    rootMemberTables.Add(model.RootUID, container);
                }
                return container.AddObject(model) == model;
            }		
		}

		private void ProcessRoot(IDbObjectModel model)
		{
			if (String.IsNullOrEmpty(model.UID))
			{
                // A Server model with no name gets "" as the extra generator argument; every other
                // model gets null.
                model.UID = uidGenerator.Generate(model, (model.Type == DbObjectType.Server && String.IsNullOrEmpty(model.Name))?"":null);
            }
			
			if (String.IsNullOrEmpty(model.ParentUID))
			{
				// When ParentUID is empty, it and RootUID are both set to the UID generated for
				// the parent.
				model.ParentUID =model.RootUID=  uidGenerator.Generate(model.Parent);
			}

			lock (syncRoot)
			{
				rootObjects.AddObject(model);

				DbObjectSet members;
				if (String.IsNullOrEmpty(model.ParentUID))
				{
					// A top-level root builds its table once, from roots already stored whose
					// RootUID points at it. This covers roots that were loaded before their
					// parent.
					if (!rootMemberTables.TryGetValue(model.UID, out members))
					{
						members = new DbObjectSet(nameConverter);

						foreach (var bc in rootObjects)
						{
							if (bc.Key != model.UID && bc.Value.RootUID == model.UID)
							{
								members.AddObject(bc.Value);
							}
						}
						rootMemberTables.Add(model.UID, members);
					}
				}
				else
				{
					// A nested root is added to its owner's table only if that table already
					// exists, and it always gets a table of its own.
					if (rootMemberTables.TryGetValue(model.RootUID, out members))
					{
						members.AddObject(model);
					}

					if (!rootMemberTables.TryGetValue(model.UID, out members))
					{
						members = new DbObjectSet(nameConverter);
						rootMemberTables.Add(model.UID, members);
					}
				}
			}
		}

        /// <summary>
        /// Without progress, cancellation is never reported.
        /// </summary>
        private bool CheckCancelRequest(IProgress progress)
        {
            if (progress == null)
                return false;
            return progress.CancellationToken.IsCancellationRequested;
        }

		private void LoadRepository()
		{
			LoadRepository(null);
		}

		/// <summary>
		/// Takes object because it is queued through TaskFactory.StartNew with a state argument.
		/// </summary>
		private void LoadRepository(object state)
		{
			var progress = state as IProgress;
			var models = Mapper.Load(cache, options, progress);
			LoadModels(models, progress);
		}

		private void LoadModels(IList<IDbObjectModel> models, IProgress progress)
		{
			try
			{
				// The repository is emptied first, so Fill replaces the contents rather than
				// merging into them.
				Clear(false);
				ProcessModels(models, progress);
				if(progress!=null)
					progress.FinishProgress();
			}
            catch(Exception ex)
            {
                Tracer.WriteException(ex);
                if (progress != null)
                    progress.SetMessage(ex);
                // If ErrorHandler accepts the exception, it is swallowed and the repository keeps
                // whatever was allocated before the failure.
                if (options.ErrorHandler == null || !options.ErrorHandler.ProcessException(ex, ErrorCategory.Exception))
                    throw;                
            }
		}

		/// <summary>
		/// AllocateModels nulls the slots of roots and duplicates in the list itself. BindModels
		/// therefore gets the allocated roots separately, plus the surviving non-root models.
		/// </summary>
		private void ProcessModels(IList<IDbObjectModel> models, IProgress progress)
		{
			if (progress != null)
			{
				progress.SetMessage(RepositorySR.LoadingModelsInRepository);
			}

			var allocated = AllocateModels(models, null);

			BindModels(models, allocated.Values, options, progress);
		}

		private void LoadUpRepository(object state)
		{
			var info = state as IList<ModelLoadUpInfo>;
			IProgress progress = null;
			if (info == null)
			{
				var typle = state as Tuple<IList<ModelLoadUpInfo>, IProgress>;
				info = typle.Item1;
				progress = typle.Item2;
			}
			// Computed from the requested models before loading. Loaded models are allocated and
			// bound only if some request had a LoadUpMask other than default and Unknown;
			// otherwise they are discarded.
			var any = info.Any(m => m.Model.Members.LoadUpMask != default(DbObjectType) && m.Model.Members.LoadUpMask != DbObjectType.Unknown);
			var models = Mapper.LoadUp(info, cache, options, progress);

			if (any)
			{
				ProcessModels(models, progress);
			}
			if (progress != null)
			{
				progress.FinishProgress();
			}
		}

		/// <summary>
		/// Cancellation stops the loop, and models after that point stay in the list unallocated. A
		/// failure in one model goes to ErrorHandler; if handled, the loop continues with the next
		/// model. ProcessModels passes no progress, so on that path there is no cancellation check
		/// or counter.
		/// </summary>
		private DbObjectSet AllocateModels(IList<IDbObjectModel> models, IProgress progress = null)
		{
			var unlocated = new SortedList<string, int>();
			// When the repository already has roots, only this batch's roots are returned, so
			// later binding covers new roots only. An empty repository returns the whole root set.
			var localRoots = rootObjects.Count > 0 ? new DbObjectSet(nameConverter) : null;
			if (progress != null)
				progress.MaxValue = models.Count;
			for (var i = 0; i < models.Count; i++)
			{
				if (CheckCancelRequest(progress))
					break;

				try
				{
					AllocateModel(models, i, localRoots, unlocated);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
                    if (options.ErrorHandler == null || !options.ErrorHandler.ProcessException(ex, ErrorCategory.Exception))
                        throw;                    
				}

				if (progress != null)
					progress.CurrentValue = i + 1;
			}

			return localRoots ?? rootObjects;
		}

		private void AllocateModel(IList<IDbObjectModel> models, int current, DbObjectSet roots, SortedList<string, int> unlocated)
		{
			var model = models[current];
			// Alter models only receive UIDs and stay in the list.
			if (model is IAlterObjectModel)
			{
				GenerateUid(model);
				return;
			}

			if (binder.IsRoot(model.Type))
			{
				ProcessRoot(model);
				if (roots != null)
					roots.AddObject(model);
				// Root slots are cleared so that roots are bound only once, through the roots
				// collection.
				models[current] = null;
				return;
			}

			//filter duplicates
			int other = -1;
			if (!ProcessObject(model))
			{
				models[current] = null;
				return;
			}
			// Models without a Location are recorded by UID. A later located model with the same
			// UID clears the earlier slot, so only the located one is bound. A second unlocated
			// model with the same UID makes SortedList.Add throw, which the caller's catch
			// receives.
			if (model.Location == null)
				unlocated.Add(model.UID, current);
			else if (unlocated.TryGetValue(model.UID, out other))
			{
				models[other] = null;
			}
		}

		private void BindModels(IList<IDbObjectModel> models, ICollection<IDbObjectModel> roots, RepositoryOptions options, IProgress progress = null)
		{
			if (progress != null)
			{
				progress.SetMessage(RepositorySR.BindingModels);
				progress.MaxValue = roots.Count;
			}

			// The finally block closes the group even when Bind throws. Roots are bound before the
			// non-null models, and MaxValue is reset between the two phases.
			binder.StartGroup();
			try
			{
				binder.Bind(roots, progress);

				if (progress != null)
					progress.MaxValue = models.Count;
				binder.Bind(models.Where(m => m != null), progress);

			}
			finally
			{
				binder.FinishGroup();
			}
		}
	}
}
