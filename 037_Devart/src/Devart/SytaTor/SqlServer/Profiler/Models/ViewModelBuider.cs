using System;
using System.Collections.Generic;

using DevExpress.XtraTreeList;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    /// <summary>
    /// This class offers methods to work with view models.
    /// </summary>
    internal static class ViewModelBuider
    {
        /// <summary>
        /// Maps business entity types to view model types, and CreateViewModel depends on it.
        /// Entries must be registered before any tree is built, and the dictionary is not
        /// synchronized.
        /// </summary>
        private static Dictionary<Type, Type> entityViewModels = new Dictionary<Type, Type>();

        /// <summary>
        /// Register a view model for the corresponded business entity.
        /// </summary>
        /// <typeparam name="TEntity">The type of business entity to register.</typeparam>
        /// <typeparam name="TPresenter">The view model corresponds to the business entity.</typeparam>
        public static void RegisterViewModel<TEntity, TPresenter>()
            where TPresenter : TreeList.IVirtualTreeListData
        {
            // Registering the same entity type again replaces the earlier view model type.
            entityViewModels[typeof(TEntity)] = typeof(TPresenter);
        }

        public static bool IsRegistered(Type entity)
        {
            return (entity == null ? false : entityViewModels.ContainsKey(entity));
        }

        /// <summary>
        /// The arguments must match a public constructor of the registered type, or Activator
        /// throws. If the registered type is not a BaseInfoViewModel, the result is null.
        /// </summary>
        public static BaseInfoViewModel CreateViewModel(Type entityType, params object[] arguments)
        {
            Type type;

            if (entityViewModels.TryGetValue(entityType, out type))
                return Activator.CreateInstance(type, arguments) as BaseInfoViewModel;

            throw new InvalidOperationException(string.Format("Could not create a view model for '{0}' business entity.", entityType));
        }
    }
}
