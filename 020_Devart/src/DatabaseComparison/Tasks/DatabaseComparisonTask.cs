/*
 * Compares the database and the source folder each against the writer's objects (the Baseline
 * side), running both comparisons in parallel. It then compares the objects that appear in both
 * results directly against each other. Every object is sorted into local changes, remote changes
 * or conflicts on the shared context. Classification consumes the two baseline results by removing
 * items as they are matched. All three results are disposed in a finally block.
 */
using System.Collections.Generic;
using Devart.SytaTor.Comparison.Data;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Compare;

namespace DatabaseComparison.Tasks {
	internal class DatabaseComparisonTask : App.Tasks.TaskBase {
	    public DatabaseComparisonTask(vD2u6yh5GnpXnA8wecc.TaskContext context, App.Services.ServiceContext services) : base(context, services) {
	    }

	    protected override void Execute(CancellationToken cancellationToken) {
	        CompareAll(cancellationToken);
	    }

	    private void CompareAll(CancellationToken cancellationToken) {
                // There are three step descriptors: Database against Baseline, SourceFolder
                // against Baseline, and Database against SourceFolder; the third is used only when
                // some objects are common to both sides.
                I33iNMhypN2NDABk94J.SyncStep compareDbDfInfo = new I33iNMhypN2NDABk94J.SyncStep(EVeaRn4Jgfx3vSSOJa.ServiceKey.SchemaComparison, ttX9DIH5oooOY83OgU.ComparisonSide.Database, ttX9DIH5oooOY83OgU.ComparisonSide.Baseline, GetStatus());
                I33iNMhypN2NDABk94J.SyncStep compareSfDfInfo = new I33iNMhypN2NDABk94J.SyncStep(EVeaRn4Jgfx3vSSOJa.ServiceKey.SchemaComparison, ttX9DIH5oooOY83OgU.ComparisonSide.SourceFolder, ttX9DIH5oooOY83OgU.ComparisonSide.Baseline, GetStatus());
                I33iNMhypN2NDABk94J.SyncStep compareDbSfInfo = new I33iNMhypN2NDABk94J.SyncStep(EVeaRn4Jgfx3vSSOJa.ServiceKey.SchemaComparison, ttX9DIH5oooOY83OgU.ComparisonSide.Database, ttX9DIH5oooOY83OgU.ComparisonSide.SourceFolder, GetStatus());

                Devart.SytaTor.Compare.IComparisonResult comparisonResultDbDf = null;
                Devart.SytaTor.Compare.IComparisonResult comparisonResultSfDf = null;
                // Both tasks are created unstarted, and each writes its result into a captured
                // local that is read only after WaitAll returns.
                Task taskCompareDbDf = new Task(() => comparisonResultDbDf = ComparisonWorkflows.ComparisonCommands.CompareObjects(GetScope().GetReader().GetObjects(), GetScope().GetWriter().GetObjects(), GetScope().GetRegistry(), cancellationToken, compareDbDfInfo), cancellationToken);
                Task taskCompareSfDf = new Task(() => comparisonResultSfDf = ComparisonWorkflows.ComparisonCommands.CompareObjects(GetScope().GetSourceFolderReader().GetObjects(), GetScope().GetWriter().GetObjects(), GetScope().GetRegistry(), cancellationToken, compareSfDfInfo), cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                taskCompareDbDf.Start();
                taskCompareSfDf.Start();
                IComparisonResult commonResult = null;
                try {
                // WaitAll blocks until both comparisons end; if either throws, the finally still
                // disposes whatever results were assigned.
                System.Threading.Tasks.Task.WaitAll(new[] {taskCompareDbDf, taskCompareSfDf});
                cancellationToken.ThrowIfCancellationRequested();
                var dbObjectsA = new List<Devart.SytaTor.IDbObject>();
                var dbObjectsB = new List<Devart.SytaTor.IDbObject>();
                // The direct comparison runs only when at least one object matched across both
                // results; otherwise commonResult stays null and TryResolveConflict returns
                // without recording conflicts.
                if (CollectCommonObjects(comparisonResultDbDf, comparisonResultSfDf, dbObjectsA, dbObjectsB))
                {
                    commonResult = ComparisonWorkflows.ComparisonCommands.CompareObjects(dbObjectsA, dbObjectsB, GetScope().GetRegistry(), cancellationToken, compareDbSfInfo);
                }
                
                ClassifyChanges(comparisonResultDbDf, comparisonResultSfDf, commonResult, cancellationToken);
                }
                finally {
                comparisonResultDbDf.TryDispose();
                comparisonResultSfDf.TryDispose();
                commonResult.TryDispose();
                }
	    }

	    private void ClassifyChanges(Devart.SytaTor.Compare.IComparisonResult dbResult, Devart.SytaTor.Compare.IComparisonResult sourceFolderResult, Devart.SytaTor.Compare.IComparisonResult commonResult, CancellationToken cancellationToken) {
	        // The loop walks backward so that RemoveAt(i) never shifts an item that has not yet
	        // been visited. For each database item, its source-folder match is taken out of that
	        // list. The item is tried first as a local change, then with the arguments swapped as
	        // a remote change, and only then as a conflict.
	        for (int i = dbResult.ComparisonObjects.Count - 1; i >= 0; i--) {
	            cancellationToken.ThrowIfCancellationRequested();
	            IComparisonObject dbSideObject = dbResult.ComparisonObjects[i];
	            IComparisonObject sourceSideObject = TakeMatchingObject(dbSideObject, sourceFolderResult.ComparisonObjects);
	            if (!TryAddOneSidedChange(dbSideObject, sourceSideObject, GetContext().GetLocalChanges())) {
	                if (!TryAddOneSidedChange(sourceSideObject, dbSideObject, GetContext().GetRemoteChanges())) {
	                    TryResolveConflict(dbSideObject, sourceSideObject, commonResult);
	                }
	            }
	            dbResult.ComparisonObjects.RemoveAt(i);
	        }
	        // Items left here had no database counterpart, because every match was removed above;
	        // only those in the SourceOnly state become remote changes.
	        for (int o = sourceFolderResult.ComparisonObjects.Count - 1; o >= 0; o--) {
	            cancellationToken.ThrowIfCancellationRequested();
	            IComparisonObject remaining = sourceFolderResult.ComparisonObjects[o];
	            TryAddOneSidedChange(remaining, null, GetContext().GetRemoteChanges());
	            sourceFolderResult.ComparisonObjects.RemoveAt(o);
	        }
	    }

	    /// <summary>
	    /// With no counterpart, a change counts only when the object is SourceOnly. With a
	    /// counterpart, it counts when the counterpart is TargetOnly and the object is Identical or
	    /// Different. For example, a Different database item whose source-folder match is
	    /// TargetOnly becomes a local change.
	    /// </summary>
	    private bool TryAddOneSidedChange(IComparisonObject changed, IComparisonObject other, System.Collections.Generic.IList<ComparisonStates.ComparisonPair> comparisonObjects) {
	        if (other == null) {
	            if (changed.State == ComparisonState.SourceOnly) {
	                comparisonObjects.Add(new ComparisonStates.ComparisonPair(changed));
	                return true;
	            }
	        }
	        else {
	            if (other.State == ComparisonState.TargetOnly) {
	                if(changed.State == ComparisonState.Identical || changed.State == ComparisonState.Different) {
	                    comparisonObjects.Add(new ComparisonStates.ComparisonPair(changed));
	                    return true;
	                } 
	            }
	        }
	        return false;
	    }

	    private bool TryResolveConflict(IComparisonObject dbSideObject, IComparisonObject sourceSideObject, IComparisonResult commonResult) {
	        if (commonResult == null) {
	            return false;
	        }
	        // Taking the match out of the common result keeps each common object from pairing with
	        // more than one database item.
	        IComparisonObject commonObject = TakeMatchingObject(dbSideObject, commonResult.ComparisonObjects);
	        if (AddConflict(dbSideObject, sourceSideObject, commonObject)) {
	            return true;
	        }
	        return false;
	    }

	    private bool AddConflict(IComparisonObject dbSideObject, IComparisonObject sourceSideObject, IComparisonObject commonObject) {
	        // If both sides are SourceOnly, or both are Different, a conflict is recorded only
	        // when the direct comparison finds the two sides Different. If one side is Different
	        // and the other Identical, the common object is always recorded. If both are
	        // Identical, the database item is recorded with the flag set.
	        if (dbSideObject.State == ComparisonState.SourceOnly && sourceSideObject.State == ComparisonState.SourceOnly || dbSideObject.State == ComparisonState.Different && sourceSideObject.State == ComparisonState.Different) {
	            if (commonObject.State == ComparisonState.Different) {
	                GetContext().GetConflicts().Add(new ComparisonStates.ComparisonPair(commonObject));
	            }
	        }
	        else {
	            if (dbSideObject.State == ComparisonState.Different && sourceSideObject.State == ComparisonState.Identical || dbSideObject.State == ComparisonState.Identical && sourceSideObject.State == ComparisonState.Different) {
	                GetContext().GetConflicts().Add(new ComparisonStates.ComparisonPair(commonObject));
	            }
	            else {
	                if (dbSideObject.State == ComparisonState.Identical && sourceSideObject.State == ComparisonState.Identical) {
	                    GetContext().GetConflicts().Add(new ComparisonStates.ComparisonPair(dbSideObject, true));
	                }
	            }
	        }
	        return false;
	    }

	    /// <summary>
	    /// Returns null on no match; a found match is removed, so it cannot be taken a second time.
	    /// </summary>
	    private IComparisonObject TakeMatchingObject(IComparisonObject comparisonObject, System.Collections.Generic.IList<IComparisonObject> comparisonObjects) {
	        int i = MetadataFactories.MetadataProviderFactory.FindIndexOfMatchingObject(comparisonObject, comparisonObjects);
	        if (i != -1) {
	            IComparisonObject match = comparisonObjects[i];
	            comparisonObjects.RemoveAt(i);
	            return match;
	        }
	        return null;
	    }

	    /// <summary>
	    /// Nothing is removed from either list here. If the database result holds A and B and the
	    /// source-folder result holds B and C, only B matches: each side's non-null Source for B is
	    /// added and the method returns true. It also returns true when a match has no Source on
	    /// either side, leaving the lists empty.
	    /// </summary>
	    private bool CollectCommonObjects(Devart.SytaTor.Compare.IComparisonResult dbResult, Devart.SytaTor.Compare.IComparisonResult sourceFolderResult, System.Collections.Generic.IList<Devart.SytaTor.IDbObject> dbObjectsA, System.Collections.Generic.IList<Devart.SytaTor.IDbObject> dbObjectsB)
	    {
	        bool flag = false;
	        for (int i = 0; i < dbResult.ComparisonObjects.Count; ++i)
	        {
	            IComparisonObject current = dbResult.ComparisonObjects[i];
	            int index = MetadataFactories.MetadataProviderFactory.FindIndexOfMatchingObject(current, sourceFolderResult.ComparisonObjects);
	            if (index != -1)
	            {
	                flag = true;
	                if (current.Source != null) dbObjectsA.Add(current.Source);
	                IDbObject dbObject = sourceFolderResult.ComparisonObjects[index].Source;
	                if (dbObject != null)
	                {
	                    dbObjectsB.Add(dbObject);
	                }
	            }
	        }
	        return flag;
	    }
	}
}
