/*
 * Turns source-control enums and task descriptions into localized display strings from
 * SourceControlSR. Each method is a switch that returns a resource string, formatting in data
 * source labels when a task involves one or two sources. Any value not listed throws
 * ArgumentException whose message is the enum value's name. TaskInfoToString builds on the other
 * two: it formats source types through DataSourceTypeToString, and for tasks with item type None
 * it falls back to the algorithm-level label.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.SourceControl;

namespace Devart.SytaTor.SourceControl.Utils
{
	internal static class UIUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DataSourceTypeToString(DataSourceType dataSourceType)
		{
			switch (dataSourceType)
			{
				case DataSourceType.Database:
					return SourceControlSR.DataSourceTypeDatabase;
				case DataSourceType.DatabaseFolder:
					return SourceControlSR.DataSourceTypeDatabaseFolder;
				case DataSourceType.SourceFolder:
					return SourceControlSR.DataSourceTypeSourceFolder;
				default:
					// Unlisted values throw rather than return a blank label.
					throw new ArgumentException(dataSourceType.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string TaskInfoToString(ITaskInfo task)
		{
			// A task is described by its algorithm item type first. Its AlgorithmType is consulted
			// only when the item type is None.
			switch (task.AlgorithmItemType)
			{
				case AlgorithmItemType.RefreshRepository:
					// Refresh picks a separate, unformatted string for each repository kind, based
					// only on SourceTypeA.
					switch (task.SourceTypeA)
					{
						case DataSourceType.Database:
							return SourceControlSR.TaskInfoRefreshDatabaseRepository;
						case DataSourceType.DatabaseFolder:
							return SourceControlSR.TaskInfoRefreshDatabaseFolderRepository;
						case DataSourceType.SourceFolder:
							return SourceControlSR.TaskInfoRefreshSourceFolderRepository;
						default:
							throw new ArgumentException(task.SourceTypeA.ToString());
					}
				case AlgorithmItemType.Compare:
					// Compare and synchronize name both sides, with SourceTypeA's label passed
					// before SourceTypeB's.
					return string.Format(SourceControlSR.TaskInfoCompare, DataSourceTypeToString(task.SourceTypeA), DataSourceTypeToString(task.SourceTypeB));
				case AlgorithmItemType.Synchronize:
					return string.Format(SourceControlSR.TaskInfoSynchronize, DataSourceTypeToString(task.SourceTypeA), DataSourceTypeToString(task.SourceTypeB));
				case AlgorithmItemType.Checkout:
					return SourceControlSR.TaskInfoCheckout;
				case AlgorithmItemType.Checkin:
					return SourceControlSR.TaskInfoCheckin;
				case AlgorithmItemType.BuildDependencies:
					// Dependency tasks use only SourceTypeA, and SourceTypeB is ignored.
					return string.Format(SourceControlSR.TaskInfoBuildDependencies, DataSourceTypeToString(task.SourceTypeA));
				case AlgorithmItemType.GetAdditionalDependencies:
					return string.Format(SourceControlSR.TaskInfoGetAdditionalDependencies, DataSourceTypeToString(task.SourceTypeA));
				case AlgorithmItemType.Revert:
					return SourceControlSR.TaskInfoRevert;
				case AlgorithmItemType.OtherOperations:
					return SourceControlSR.TaskInfoOtherOperations;
				case AlgorithmItemType.OneWayCompare:
					return SourceControlSR.TaskInfoOneWayCompare;
				case AlgorithmItemType.ThreeWayCompare:
					return SourceControlSR.TaskInfoThreeWayCompare;
				case AlgorithmItemType.None:
					// Delegates to the AlgorithmType label, which throws in turn for unmapped
					// algorithm types.
					return AlgorithmTypeToString(task.AlgorithmType);
				default:
					throw new ArgumentException(task.AlgorithmItemType.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string AlgorithmTypeToString(this AlgorithmType type)
		{
			switch (type)
			{
				case AlgorithmType.Refresh:
					return SourceControlSR.AlgorithmTypeRefresh;
				case AlgorithmType.GetLatest:
					// GetLatest and Commit are shown with the checkout and checkin strings.
					return SourceControlSR.AlgorithmTypeCheckout;
				case AlgorithmType.Commit:
					return SourceControlSR.AlgorithmTypeCheckin;
				case AlgorithmType.Revert:
					return SourceControlSR.AlgorithmTypeRevert;
				case AlgorithmType.GetDependencies:
					return SourceControlSR.AlgorithmTypeDependencies;
				case AlgorithmType.UpdateDf:
				// UpdateDf and CleanDf share one label, so the two cannot be told apart from this
				// text.
				case AlgorithmType.CleanDf:
					return SourceControlSR.AlgorithmItemUpdateDf;
				case AlgorithmType.Undo:
					return SourceControlSR.AlgorithmTypeUndo;
				default:
					throw new ArgumentException(type.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAlgorithmStatusText(AlgorithmType type)
		{
			// Mirrors AlgorithmTypeToString case for case but returns status-line strings. A new
			// AlgorithmType needs a case in both methods, or it throws here.
			switch (type)
			{
				case AlgorithmType.Refresh:
					return SourceControlSR.AlgorithmStatusRefresh;
				case AlgorithmType.GetLatest:
					return SourceControlSR.AlgorithmStatusCheckout;
				case AlgorithmType.Commit:
					return SourceControlSR.AlgorithmStatusCheckin;
				case AlgorithmType.Revert:
					return SourceControlSR.AlgorithmStatusRevert;
				case AlgorithmType.GetDependencies:
					return SourceControlSR.AlgorithmStatusDependencies;
				case AlgorithmType.UpdateDf:
				case AlgorithmType.CleanDf:
					return SourceControlSR.AlgorithmStatusUpdateDf;
				case AlgorithmType.Undo:
					return SourceControlSR.AlgorithmStatusUndo;
				default:
					throw new ArgumentException(type.ToString());
			}
		}
	}
}
