/*
 * Maps entity types to view model types in one static registry and builds view models by
 * reflection. A pairing must be registered first; creation then looks up the entity type and
 * instantiates the mapped type with the given arguments.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    static class ViewModelBuider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterViewModel<TEntity, TPresenter>()
            where TPresenter : DevExpress.XtraTreeList.TreeList.IVirtualTreeListData
        {
            // Registering the same entity again replaces its earlier view model type instead of
            // throwing.
            registeredViewModels[typeof(TEntity)] = typeof(TPresenter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRegistered(Type entity)
        {
            // A null type gives false here, because a dictionary lookup with a null key would
            // throw.
            return entity != null && registeredViewModels.ContainsKey(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseInfoViewModel CreateViewModel(Type entityType, params object[] arguments)
        {
            Type viewModelType;
            if (registeredViewModels.TryGetValue(entityType, out viewModelType))
                return Activator.CreateInstance(viewModelType, arguments) as BaseInfoViewModel;
            throw new InvalidOperationException(string.Format("Could not create a view model for '{0}' business entity.", entityType));
        }

        static Dictionary<Type, Type> registeredViewModels = new Dictionary<Type, Type>();
    }
}
