/*
 * Compares two sets of database objects as a task. The constructor resolves a schema comparison
 * from the comparison service's container and gives it the context's comparison options. Callers
 * set the source and target sets; Execute passes them to CompareInternal and stores what it
 * returns in ComparisonResult, and Dispose disposes the comparison. DistributeObjects checks that
 * every object has a supported type, then groups both sets by object type into two maps with the
 * same keys.
 */
using Devart.SytaTor.Compare;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor;
using App.Services;
using App.Tasks;
namespace SchemaComparisonTasks
{
    internal partial class SchemaComparisonTask : TaskBase
    {
        /// <summary>
        /// Must implement IStorageComparison and IDisposable, since the constructor and Dispose
        /// cast it to both.
        /// </summary>
        private ISchemaComparison schemaComparison;

        private IEnumerable<IDbObject> source;

        private IEnumerable<IDbObject> target;

        private IComparisonResult comparisonResult;



        [MethodImpl(MethodImplOptions.NoInlining)]
        public SchemaComparisonTask(TaskContext context, ServiceContext services) : base(context, services)
        {
            // The context's options are assigned before IgnoreObjectTypeFilter is set, so the
            // assignment does not replace that setting.
            schemaComparison = services.GetContainer().Resolve<IComparisonService>().Container.Resolve<ISchemaComparison>();
            ((IStorageComparison)schemaComparison).Options = context.Options.SchemaComparisonOptions;
            ((IStorageComparison)schemaComparison).UpdateStatusBar = true;
            ((IStorageComparison)schemaComparison).Options.SetValue("IgnoreObjectTypeFilter", true);
        }

        /// <summary>
        /// Disposes the comparison whatever the value of disposing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            ((IDisposable)schemaComparison).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public IEnumerable<IDbObject> GetSourceObjects()
        {
            return source;
        }

        /// <summary>
        /// Stored as given; DistributeObjects skips a null set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetSourceObjects(IEnumerable<IDbObject> value)
        {
            source = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public IEnumerable<IDbObject> GetTargetObjects()
        {
            return target;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetTargetObjects(IEnumerable<IDbObject> value)
        {
            target = value;
        }

        /// <summary>
        /// Null until Execute has stored a result; only this class can set it.
        /// </summary>
        public IComparisonResult ComparisonResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return comparisonResult;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                comparisonResult = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Execute(CancellationToken cancellationToken)
        {
            ComparisonResult = CompareInternal(GetSourceObjects(), GetTargetObjects(), cancellationToken);
        }

        /// <summary>
        /// Example: source {Table t1, View v1} and target {Table t2} give source map Table -&gt;
        /// [t1], View -&gt; [v1] and target map Table -&gt; [t2], View -&gt; []. A type seen on
        /// either side therefore has a list, possibly empty, in both maps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DistributeObjects(IEnumerable<IDbObject> source, IEnumerable<IDbObject> target, 
			IDictionary<string, IList<IDbObject>> sourceObjectsMap, IDictionary<string, IList<IDbObject>> targetObjectsMap, string[] supportedObjectTypes)
        {
            List<string> supportedTypes = new List<string>(supportedObjectTypes);

            IEnumerable<IDbObject>[] dbObjects = new IEnumerable<IDbObject>[]
            {
                source,
                target
            };

            // All objects are checked before any is added, so an unsupported type throws
            // NotSupportedException with neither map changed by this call.
            foreach (IEnumerable<IDbObject> dbObjects2 in dbObjects)
            {
                if (dbObjects2 == null)
                {
                    continue;
                }
                foreach (IDbObject dbObject in dbObjects2)
                {
                    if (!supportedTypes.Contains(dbObject.ObjectType))
                    {
                        throw new NotSupportedException();
                    }
                }
            }

            if (source != null)
            {
                foreach (IDbObject dbObject2 in source)
                {
                    // Each key is added to both maps, which keeps their key sets equal even for
                    // types present on only one side.
                    if (!sourceObjectsMap.ContainsKey(dbObject2.ObjectType))
                    {
                        sourceObjectsMap.Add(dbObject2.ObjectType, 
							new List<IDbObject>());
                    }
                    if (!targetObjectsMap.ContainsKey(dbObject2.ObjectType))
                    {
                        targetObjectsMap.Add(dbObject2.ObjectType, 
							new List<IDbObject>());
                    }
                    sourceObjectsMap[dbObject2.ObjectType].Add(dbObject2);
                }
            }
            if (target != null)
            {
                foreach (IDbObject dbObject3 in target)
                {
                    if (!sourceObjectsMap.ContainsKey(dbObject3.ObjectType))
                    {
                        sourceObjectsMap.Add(dbObject3.ObjectType, 
							new List<IDbObject>());
                    }
                    if (!targetObjectsMap.ContainsKey(dbObject3.ObjectType))
                    {
                        targetObjectsMap.Add(dbObject3.ObjectType, 
							new List<IDbObject>());
                    }
                    targetObjectsMap[dbObject3.ObjectType].Add(dbObject3);
                }
            }
        }


    }
}
