/*
 * Binds database object models to the objects their references point to, using resolvers chosen by
 * object type. A plain model goes to its resolver. An alter model attaches itself to each target
 * that the repository can resolve, and its action may ask for that target's unresolved references
 * to be bound again. Anything that cannot be resolved yet is queued between StartGroup and
 * FinishGroup. FinishGroup replays the alter targets first and then the pending bindings. While it
 * runs nothing new is queued, so each deferred item gets exactly one more attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.Repository
{
    public class DbObjectBinder: IDbObjectBinder
    {
        /// <summary>
        /// Keyed by IModelResolver.ModelType, and a later registration for the same type replaces
        /// the earlier one. Bind falls back to the DbObjectType.Unknown entry, so that entry must
        /// exist or the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<DbObjectType, IModelResolver> resolvers = new Dictionary<DbObjectType, IModelResolver>();
        /// <summary>
        /// Pairs each alter object with a target reference that did not resolve. The list stays
        /// null until the first item is queued.
        /// </summary>
        private List<KeyValuePair<IDbObjectReference, IAlterObjectModel>> alteringQueue;
        private List<BinderModelInfo> bindingQueue;
        /// <summary>
        /// True only while FinishGroup enumerates the queues. It keeps QueueBinding and
        /// QueueAltering from adding to a list inside its own foreach, which would throw
        /// InvalidOperationException.
        /// </summary>
        private bool isFinishing = false;

        protected IIocContainer Container { get; private set; }

        protected IObjectRepository Repository { get; private set; }

        public DbObjectBinder(IIocContainer container, IObjectRepository repository, IDbObjectModel initialServer)
        {
            Container = container;
            Repository = repository;

            RegisterModelResolvers(CreateDefaultResolver());
        }

        protected virtual IModelResolver CreateDefaultResolver()
        {
            return new ModelResolver(Container, Repository);
        }

        protected void RegisterModelResolvers(params IModelResolver[] resolvers)
        {
            foreach (IModelResolver resolver in resolvers)
            {
                this.resolvers[resolver.ModelType] = resolver;
            }
        }
        public virtual bool IsRoot(DbObjectType type)
        {
            return type == DbObjectType.Database;
        }

        public void StartGroup()
        {
            // Items deferred by an earlier group are dropped here without another attempt.
            alteringQueue = null;
            bindingQueue = null;
        }

        public void FinishGroup()
        {
            isFinishing = true;

            try
            {
                if (alteringQueue != null)
                {
                    // If an item still fails here it is lost, because the queue methods return
                    // early while isFinishing is set.
                    foreach (var item in alteringQueue)
                    {
                        ResolveTargetOfAlterObject(item.Value, item.Key);
                    }
                }

                if (bindingQueue != null)
                {
                    foreach (var info in bindingQueue)
                    {
                        Bind(info);
                    }
                }
            }
            finally
            {
                isFinishing = false;
            }
        }

        /// <summary>
        /// Progress counts models, not alter targets. For three models CurrentValue goes 1, 2, 3.
        /// Cancellation is checked only when a progress target is given, and only after the current
        /// model is bound.
        /// </summary>
        public void Bind(IEnumerable<IDbObjectModel> models, IProgress progressTarget)
        {
            int counter = 0;
            foreach (var model in models)
            {
                var alterObject = model as IAlterObjectModel;

                if (alterObject != null)
                {
                    Bind(alterObject);
                }
                else
                {
                    Bind(new BinderModelInfo(model));
                }
                if (progressTarget != null)
                {
                    progressTarget.CancellationToken.ThrowIfCancellationRequested();
                    progressTarget.CurrentValue = ++counter;
                }
            }
        }

        private void Bind(BinderModelInfo modelInfo)
        {
            IModelResolver resolver;
            if (!resolvers.TryGetValue(modelInfo.Model.Type, out resolver))
                resolver = resolvers[DbObjectType.Unknown];

            // A new BinderModelInfo has no ParentModel, so this only takes effect once something
            // has set it. Lazy loading is turned back on in finally even if Resolve throws, and a
            // parent whose lazy loading was already off stays off.
            var lazyLoad = modelInfo.ParentModel as ILazyLoadSupport;
            var needToRestore = lazyLoad != null && lazyLoad.Enabled;
            if (needToRestore)
                lazyLoad.Enabled = false;

            try
            {
                // False means the model is not fully bound yet. The same info object, with
                // whatever state the resolver left on it, is retried at FinishGroup.
                if (!resolver.Resolve(modelInfo))
                {
                    QueueBinding(modelInfo);
                }
            }
            finally
            {
                if (needToRestore)
                {
                    lazyLoad.Enabled = true;
                }
            }
        }

        private void Bind(IAlterObjectModel alterObject)
        {
            // Targets is only an enumerable, so the count is taken while iterating. OnTargetsEmpty
            // runs only when it yields nothing.
            int counter = 0;

            foreach (IDbObjectReference targetReference in alterObject.Targets)
            {
                ResolveTargetOfAlterObject(alterObject, targetReference);
                counter++;

            }

            if (counter == 0)
            {
                OnTargetsEmpty(alterObject);
            }
        }

        private void ResolveTargetOfAlterObject(IAlterObjectModel alterObject, IDbObjectReference targetReference)
        {
            IDbObjectModel target = Repository.Resolve(targetReference);

            if (target != null)
            {
                target.AddAlter(alterObject);

                // The Where filter is lazy and is stored as given, not copied. Each later
                // enumeration of References therefore sees only the references whose Object is
                // still null at that moment.
                if (alterObject.AlterAction != null && alterObject.AlterAction(target) == AlterActionType.Rebind)
                {
                    Bind(new BinderModelInfo(target, target.References.Where(r => r.Object == null)));
                }
            }
            else
            {
                // The same alter object can be queued several times, once for each unresolved
                // target reference.
                QueueAltering(targetReference, alterObject);
            }
        }

        /// <summary>
        /// Hook for subclasses, called when an alter object has no targets; it does nothing here.
        /// </summary>
        protected virtual void OnTargetsEmpty(IAlterObjectModel alterObject)
        {
        }

        private void QueueBinding(BinderModelInfo modelInfo)
        {
            // A binding that fails during FinishGroup is dropped rather than queued again.
            if (isFinishing) return;

            if (bindingQueue == null)
            {
                bindingQueue = new List<BinderModelInfo>();
            }
            bindingQueue.Add(modelInfo);
        }

        private void QueueAltering(IDbObjectReference targetReference, IAlterObjectModel targetAlter)
        {
            if (isFinishing) return;

            if (alteringQueue == null)
            {
                alteringQueue = new List<KeyValuePair<IDbObjectReference, IAlterObjectModel>>();
            }
            alteringQueue.Add(new KeyValuePair<IDbObjectReference, IAlterObjectModel>(targetReference, targetAlter));
        }
    }

}
