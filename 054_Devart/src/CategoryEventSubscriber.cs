/*
 * Keeps data connections in step with category edits: once the category service exists, its
 * removal and change events are handled by walking every connection in the data connection service
 * and acting only on those whose CategoryId equals the affected category's Id. A change re-applies
 * that same Id to the connection, while a removal clears it to Guid.Empty. Dispose detaches both
 * handlers from whatever category service is found at that moment, and does nothing if none is
 * found.
 */
using System;
using Devart.SytaTor;
using Devart.Shell.Utils;
using Devart.Shell;

class CategoryEventSubscriber : IDisposable
{
    public CategoryEventSubscriber()
    {
        // Subscription is deferred to OnCategoryServiceCreated, which receives the service
        // instance; no handler is attached here directly.
        MiscUtils.DoWhenServiceCreated<ICategoryService>(OnCategoryServiceCreated);
    }

    public void Dispose()
    {
        ICategoryService srv = ServiceManager.TryGetService<ICategoryService>();
        if (srv != null)
        {
            srv.CategoryRemoved -= new EventHandler<EventArgs<ICategory>>(srv_CategoryRemoved);
            srv.CategoryChanged -= new EventHandler<EventArgs<ICategory>>(srv_CategoryChanged);
        }
    }

    void srv_CategoryChanged(object sender, EventArgs<ICategory> e)
    {
        IDataConnectionService dataConnectionService = ServiceManager.TryGetService<IDataConnectionService>();
        if (dataConnectionService == null)
            return;

        foreach (IDataConnection data in dataConnectionService)
        {
            if (data.CategoryId == e.Value.Id)
                data.UpdateCategory(e.Value.Id);
        }
    }

    void srv_CategoryRemoved(object sender, EventArgs<ICategory> e)
    {
        IDataConnectionService dataConnectionService = ServiceManager.TryGetService<IDataConnectionService>();
        if (dataConnectionService == null)
            return;

        foreach (IDataConnection data in dataConnectionService)
        {
            if (data.CategoryId == e.Value.Id)
                data.UpdateCategory(Guid.Empty);
        }
    }

    private void OnCategoryServiceCreated(ICategoryService categorySrv)
    {
        categorySrv.CategoryRemoved += new EventHandler<EventArgs<ICategory>>(srv_CategoryRemoved);
        categorySrv.CategoryChanged += new EventHandler<EventArgs<ICategory>>(srv_CategoryChanged);
    }
}
