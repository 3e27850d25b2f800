/*
 * Runs single source-control operations (compare, synchronize, refresh, commit, revert, checkout,
 * dependency building) by borrowing the matching algorithm item from a shared AlgorithmItems pool.
 * Every method follows the same order. It locks the item for its AlgorithmItemType and casts it to
 * the concrete item class. It sets the item's inputs and calls Execute with the caller's
 * cancellation token and task info. It reads any output while the item is still locked, and
 * unlocks the item in a finally block so the pool gets it back even when Execute throws or is
 * cancelled. Inputs must be assigned before Execute, because Execute takes nothing but the token
 * and task info.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.SytaTor.Compare;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.SourceControl.Utils
{
	internal static class AlgorithmUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IComparisonResult DoCompare(IEnumerable<IDbObject> source, IEnumerable<IDbObject> target, AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			SchemaComparisonAlgorithmItem algorithmItem = (SchemaComparisonAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.Compare);

			try
			{
				algorithmItem.SourceDbObjects = source;
				algorithmItem.TargetDbObjects = target;
				algorithmItem.Execute(cancellationToken, taskInfo);
				// The result is read before the finally block unlocks the item, so the returned
				// value comes from this run.
				return algorithmItem.ComparisonResult;
			}
			finally
			{
				// Runs on success, exception or cancellation alike, handing the item back to the
				// pool.
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IList<IRevisionItem> DoSynchronize(IComparisonResult comparisonResult, DataSourceType sourceDataSourceType, DataSourceType targetDataSourceType, AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			SchemaSynchronizationAlgorithmItem algorithmItem = (SchemaSynchronizationAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.Synchronize);
			algorithmItem.ComparisonResult = comparisonResult;

			try
			{
				algorithmItem.TargetDataSourceType = targetDataSourceType;
				algorithmItem.SourceDataSourceType = sourceDataSourceType;
				algorithmItem.Execute(cancellationToken, taskInfo);
				// Revision items are returned only when the target is a source folder. For
				// Database or DatabaseFolder targets the caller gets null and must check before
				// using the list.
				return targetDataSourceType == DataSourceType.SourceFolder ? algorithmItem.RevisionItems : null;
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshRepository(DataSourceType repositorySourceType, AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			RefreshRepositoryAlgorithmItem algorithmItem = (RefreshRepositoryAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.RefreshRepository);

			try
			{
				algorithmItem.RepositorySourceType = repositorySourceType;
				algorithmItem.Execute(cancellationToken, taskInfo);
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DoCommit(IList<IRevisionItem> revisionItems, string comment, AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			CheckinAlgorithmItem algorithmItem = (CheckinAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.Checkin);

			try
			{
				// The revision list and comment are the only checkin inputs. Nothing is returned,
				// so a failed checkin shows up only as an exception from Execute, which still
				// propagates after the unlock.
				algorithmItem.RevisionItems = revisionItems;
				algorithmItem.Comment = comment;
				algorithmItem.Execute(cancellationToken, taskInfo);
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DoRevert(IList<IRevisionItem> revisionItems, AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			RevertAlgorithmItem algorithmItem = (RevertAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.Revert);

			try
			{
				algorithmItem.RevisionItems = revisionItems;
				algorithmItem.Execute(cancellationToken, taskInfo);
			}
			catch (Exception ex)
			{
				// Unlike compare, synchronize and commit, revert failures are written to Tracer
				// and swallowed, so the caller sees a normal return either way.
				Tracer.WriteException(ex);
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DoNothing(AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			DummyAlgorithmItem algorithmItem = (DummyAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.Dummy);

			try
			{
				// Executes the Dummy item with no inputs set. As in DoRevert, any exception is
				// traced and not rethrown.
				algorithmItem.Execute(cancellationToken, taskInfo);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DoCheckout(AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			CheckoutAlgorithmItem algorithmItem = (CheckoutAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.Checkout);

			try
			{
				// Exceptions from checkout reach the caller after the finally block has unlocked
				// the item.
				algorithmItem.Execute(cancellationToken, taskInfo);
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BuildDependencies(DataSourceType sourceType, AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			BuildDependenciesAlgorithmItem algorithmItem = (BuildDependenciesAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.BuildDependencies);

			try
			{
				// Selects which data source the dependencies are built for.
				algorithmItem.SourceType = sourceType;
				algorithmItem.Execute(cancellationToken, taskInfo);
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ICollection<ISchemaComparisonObject> GetAdditionalDependencies(IComparisonResult comparisonResult, IEnumerable<ComparisonObject> checkedObjects, DataSourceType targetType, AlgorithmItems algorithmItems, CancellationToken cancellationToken, ITaskInfo taskInfo)
		{
			GetAdditionalDependenciesAlgorithmItem algorithmItem = (GetAdditionalDependenciesAlgorithmItem)algorithmItems.LockAlgorithmItem(AlgorithmItemType.GetAdditionalDependencies);

			try
			{
				algorithmItem.ComparisonResult = comparisonResult;
				algorithmItem.CheckedObjects = checkedObjects;
				algorithmItem.TargetType = targetType;
				algorithmItem.Execute(cancellationToken, taskInfo);
				// The extra schema objects found for the checked objects against the given target
				// type; read while the item is still locked.
				return algorithmItem.AdditionalDependencies;
			}
			finally
			{
				algorithmItems.UnlockAlgorithmItem(algorithmItem);
			}
		}
	}
}
