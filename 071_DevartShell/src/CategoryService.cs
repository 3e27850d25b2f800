/*
 * Resolves category providers from the child IoC containers of the service manager's container and
 * routes category lookups to them. Each container that registers an ICategoryProvider yields one
 * category provider and one image provider wrapping it, both keyed by the container's Id.
 * Initialization is lazy: the first lookup fills both dictionaries and subscribes to each
 * provider's category events. Those events are re-raised from this service, so subscribers attach
 * here once instead of to every provider. Unload detaches those handlers and empties both
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.Shell {

	class CategoryService : ICategoryService, IService {
		private Dictionary<Guid, ICategoryImageProvider> imageProviders;
		private Dictionary<Guid, ICategoryProvider> categoryProviders;
		/// <summary>
		/// Set once the providers have been resolved, so lookups after the first skip
		/// initialization.
		/// </summary>
		private bool initialized;

		public event EventHandler<EventArgs<ICategory>> CategoryAdded;
		public event EventHandler<EventArgs<ICategory>> CategoryRemoved;
		public event EventHandler<EventArgs<ICategory>> CategoryChanged;

		internal CategoryService() {
			imageProviders = new Dictionary<Guid, ICategoryImageProvider>();
			categoryProviders = new Dictionary<Guid, ICategoryProvider>();
		}

		public ICategoryImageProvider GetCategoryImageProvider(Guid containerId) {
			if (!initialized) {
				InitializeCategoryAndImageProviders();
			}
			ICategoryImageProvider result;
			if (imageProviders.TryGetValue(containerId, out result)) {
				return result;
			}
			throw new ArgumentException("Image provider not found.");
		}

		/// <summary>
		/// Scans the providers in dictionary enumeration order and takes the first that knows the
		/// category. Unlike the category lookups, a miss throws instead of returning null.
		/// </summary>
		public ICategoryImageProvider GetCategoryImageProviderByCategory(Guid categoryId) {
			if (!initialized) {
				InitializeCategoryAndImageProviders();
			}
			foreach (KeyValuePair<Guid, ICategoryProvider> pair in categoryProviders) {
				if (pair.Value.GetCategory(categoryId) != null) {
					return GetCategoryImageProvider(pair.Key);
				}
			}
			throw new ArgumentException("Image provider not found.");
		}

		public ICategoryProvider GetCategoryProvider(Guid containerId) {
			if (!initialized) {
				InitializeCategoryAndImageProviders();
			}
			ICategoryProvider result;
			if (categoryProviders.TryGetValue(containerId, out result)) {
				return result;
			}
			return null;
		}

		/// <summary>
		/// Returns the first provider whose GetCategory gives non-null, or null if none does.
		/// </summary>
		public ICategoryProvider GetCategoryProviderByCategory(Guid categoryId) {
			if (!initialized) {
				InitializeCategoryAndImageProviders();
			}
			foreach (KeyValuePair<Guid, ICategoryProvider> pair in categoryProviders) {
				if (pair.Value.GetCategory(categoryId) != null) {
					return pair.Value;
				}
			}
			return null;
		}

		public ICategory GetCategory(Guid categoryId) {
			if (!initialized) {
				InitializeCategoryAndImageProviders();
			}
			foreach (KeyValuePair<Guid, ICategoryProvider> pair in categoryProviders) {
				ICategory category = pair.Value.GetCategory(categoryId);
				if (category != null) {
					return category;
				}
			}
			return null;
		}

		/// <summary>
		/// Handlers are detached before clearing so that the cleared providers no longer forward
		/// events into this service.
		/// </summary>
		public void Unload() {
			foreach (KeyValuePair<Guid, ICategoryProvider> pair in categoryProviders) {
				pair.Value.CategoryAdded -= categoryProvider_CategoryAdded;
				pair.Value.CategoryChanged -= categoryProvider_CategoryChanged;
				pair.Value.CategoryRemoved -= categoryProvider_CategoryRemoved;
			}
			categoryProviders.Clear();
			imageProviders.Clear();
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if two child containers report the same Id. The
		/// flag is set only after the loop, so an exception part way through leaves it false.
		/// </summary>
		private void InitializeCategoryAndImageProviders() {
			foreach (IIocContainer container in ServiceManager.Container.GetChilden()) {
				if (container.IsRegistered<ICategoryProvider>()) {
					ICategoryProvider categoryProvider = container.Resolve<ICategoryProvider>();
					categoryProvider.CategoryAdded += categoryProvider_CategoryAdded;
					categoryProvider.CategoryChanged += categoryProvider_CategoryChanged;
					categoryProvider.CategoryRemoved += categoryProvider_CategoryRemoved;
					categoryProviders.Add(container.Id, categoryProvider);
					imageProviders.Add(container.Id, new CategoryImageProvider(categoryProvider));
				}
			}
			initialized = true;
		}

		/// <summary>
		/// The three handlers forward provider events unchanged, but the On methods raise them with
		/// this service as sender instead of the provider.
		/// </summary>
		void categoryProvider_CategoryRemoved(object sender, EventArgs<ICategory> e) {
			OnCategoryRemoved(e);
		}

		void categoryProvider_CategoryChanged(object sender, EventArgs<ICategory> e) {
			OnCategoryChanged(e);
		}

		void categoryProvider_CategoryAdded(object sender, EventArgs<ICategory> e) {
			OnCategoryAdded(e);
		}

		private void OnCategoryAdded(EventArgs<ICategory> e) {
			if (CategoryAdded != null) {
				CategoryAdded(this, e);
			}
		}

		private void OnCategoryRemoved(EventArgs<ICategory> e) {
			if (CategoryRemoved != null) {
				CategoryRemoved(this, e);
			}
		}

		private void OnCategoryChanged(EventArgs<ICategory> e) {
			if (CategoryChanged != null) {
				CategoryChanged(this, e);
			}
		}
	}
}
