using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Devart.SytaTor
{
    /// <summary>
    /// Contains helpers for category operations.
    /// </summary>
    public class CategoryHelper
    {
        /// <summary>
        /// Lazily creates one helper per provider and caches it; the dictionary has no locking, so
        /// concurrent first access for the same provider is not guarded.
        /// </summary>
        class CategoryHelpers : ICategoryHelpers
        {
            public CategoryHelper this[Guid provider]
            {
                get
                {
                    // The first request for a provider builds the helper, which subscribes to
                    // service events for the lifetime of the process.
                    if (!_helpers.ContainsKey(provider))
                    {
                        _helpers[provider] = new CategoryHelper(provider);
                    }

                    return _helpers[provider];
                }
            }

            Dictionary<Guid, CategoryHelper> _helpers = new Dictionary<Guid, CategoryHelper>();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public interface ICategoryHelpers
        {
            CategoryHelper this[Guid provider] { get; }
        }

        private Shell.ICategoryProvider _categoryProvider;
        private Shell.ICategoryImageProvider _imageProvider;
        private IConnectionCategoryService _connectionCategoryService;
        EventHandler _changed;

        /// <summary>
        /// Instances of category helper.
        /// </summary>
        public static ICategoryHelpers Instances = new CategoryHelpers();

        /// <summary>
        /// Leaves every provider null when the category service is absent or has no provider for
        /// this id; Enabled is then false.
        /// </summary>
        private CategoryHelper(Guid provider)
        {
            if (Shell.ServiceManager.IsServiceRegistered<Shell.ICategoryService>())
            {
                Shell.ICategoryService categoryService = Shell.ServiceManager.GetService<Shell.ICategoryService>();
                CategoryProvider = categoryService.GetCategoryProvider(provider);
                if (CategoryProvider == null)
                {
                    // Returning early also skips the image provider and the connection mapping
                    // service, so both stay null.
                    return;
                }

                CategoryProvider.CategoryChanged += OnCategoryChanged;
                CategoryProvider.CategoryAdded += OnCategoryChanged;
                CategoryProvider.CategoryRemoved += OnCategoryChanged;

                ImageProvider = categoryService.GetCategoryImageProvider(provider);
                if (ImageProvider != null)
                {
                    ImageProvider.ImageChanged += OnCategoryChanged;
                }

                if (Shell.ServiceManager.IsServiceRegistered<IConnectionCategoryService>())
                {
                    ConnectionCategoryService = Shell.ServiceManager.GetService<IConnectionCategoryService>();
                    // Mapping changes raise the same notification as category edits, so listeners
                    // need only Changed.
                    ConnectionCategoryService.MappingChanged += OnCategoryChanged;
                }
            }
        }

        /// <summary>
        /// Gets whether the functions of category editor are available.
        /// </summary>
        public bool Enabled
        {
            get { return CategoryProvider != null && ConnectionCategoryService != null; }
        }

        /// <summary>
        /// Category provider.
        /// </summary>
        public Shell.ICategoryProvider CategoryProvider
        {
            get { return _categoryProvider; }
            private set { _categoryProvider = value; }
        }

        /// <summary>
        /// Image provider.
        /// </summary>
        public Shell.ICategoryImageProvider ImageProvider
        {
            get { return _imageProvider; }
            private set { _imageProvider = value; }
        }

        /// <summary>
        /// Connection category service.
        /// </summary>
        public IConnectionCategoryService ConnectionCategoryService
        {
            get { return _connectionCategoryService; }
            private set { _connectionCategoryService = value; }
        }

        /// <summary>
        /// The event is triggered when a category, a category image or a category mapping changes.
        /// </summary>
        public event EventHandler Changed
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }

        /// <summary>
        /// Gets the category connected to the server and database of the specified connection via <see cref="IConnectionCategoryService"/>.
        /// </summary>
        /// <param name="connectionSupport"></param>
        /// <returns></returns>
        public static Guid GetDefaultConnectionCategory(IDataConnectionSupport connectionSupport)
        {
            CategoryHelper helper = Instances[connectionSupport.Provider];
            // A disabled helper yields Guid.Empty, the value used throughout for "no category".
            return helper.Enabled ? helper.GetDefaultConnectionCategory(connectionSupport.ServerIdentity, connectionSupport.Database) : new Guid();
        }

        /// <summary>
        /// Gets the category connected to the specified server and database via <see cref="IConnectionCategoryService"/>.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="database"></param>
        /// <returns></returns>
        public Guid GetDefaultConnectionCategory(string server, string database)
        {
            if (ConnectionCategoryService == null)
            {
                return new Guid();
            }

            // An exact server and database match wins; otherwise the server-wide "*" entry is
            // used.
            IConnectionCategory category = ConnectionCategoryService.FindCategory(server, database, false) ?? ConnectionCategoryService.FindCategory(server, "*", false);
            return category == null ? new Guid() : category.CategoryId;
        }

        /// <summary>
        /// Gets the category connected to the specified server and database via <see cref="IConnectionCategoryService"/>.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="database"></param>
        /// <param name="exact">Specifies whether the method should look only for exact matches of server and database names or for server-specific categories, too.</param>
        /// <returns></returns>
        public Guid GetCategoryId(string server, string database, bool exact = false)
        {
            // Null or empty database means the server-wide "*" mapping.
            if (String.IsNullOrEmpty(database))
            {
                database = "*";
            }

            // The id is round-tripped through its "B" text form; a missing service or category
            // gives null and so Guid.Empty.
            string id = ConnectionCategoryService?.FindCategory(server, database, exact)?.CategoryId.ToString("B");
            return string.IsNullOrEmpty(id) ? new Guid() : new Guid(id);
        }

        /// <summary>
        /// Maps according category to the specified server and database via <see cref="IConnectionCategoryService"/>.
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="server"></param>
        /// <param name="database"></param>
        public void MapCategory(Guid categoryId, string server, string database)
        {
            // Requires CategoryProvider and ConnectionCategoryService; call only when Enabled is
            // true.
            Shell.ICategory category = CategoryProvider.GetCategory(categoryId);
            if (String.IsNullOrEmpty(database))
            {
                database = "*";
            }

            ConnectionCategoryService.SetTabCategory(category, server, database);
        }

        #region Private methods

        void OnCategoryChanged(object sender, EventArgs args)
        {
            // Cached images are dropped before listeners run so they redraw with current images.
            ImageProvider?.Reset();

            if (_changed != null)
            {
                _changed(sender, args);
            }
        }
        #endregion
    }

    /// <summary>
    /// Extension methods for an <see cref="Shell.ICategoryImageProvider"/>.
    /// </summary>
    public static class CategoryExtensions
    {
        /// <summary>
        /// Gets the image list index of the image specified.
        /// </summary>
        /// <param name="imageProvider">An <see cref="Shell.ICategoryImageProvider"/> instance.</param>
        /// <param name="categoryId">A category ID that defines an image to be obtained.</param>
        public static int GetImageIndex(this Shell.ICategoryImageProvider imageProvider, Guid categoryId)
        {
            // -1 means no image, matching the null provider, missing list or missing image cases.
            if (imageProvider == null)
            {
                return -1;
            }

            Shell.IImageCollection images = imageProvider.GetImageList();
            Image image = imageProvider.GetImage(categoryId);
            return images != null && image != null
                ? images.IndexOfKey(categoryId.ToString())
                : -1;
        }
    }
}
