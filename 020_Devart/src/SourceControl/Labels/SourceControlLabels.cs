/*
 * Turns source-control enum values into localized display strings taken from SourceControlSR.
 * LTaskInformation builds the text for a progress task from its id. It names the task's Started
 * and Finished sides through GetDataSourceTypeName, and for sync-link tasks it describes the
 * task's Context through GetAlgorithmTypeName. Each method throws ArgumentException carrying the
 * value's name for any value it does not map, so every value that can reach these methods needs a
 * case here.
 */
using System;
using Devart.SytaTor.SourceControl;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.Data.Interfaces;
using TaskProgressModel;

namespace SourceControl.Labels
{
    /// <summary>
    /// Helper class for localizing configurations and tasks in the Database Source Control.
    /// </summary>
    internal static class SourceControlLabels
    {
        #region Localization Methods

        /// <summary>
        /// Localizes the data source configuration type.
        /// </summary>
        /// <param name="type">The data source configuration type.</param>
        /// <returns>The localized string representation of the data source configuration type.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDataSourceTypeName(ComparisonSide type)
        {
            // Starts empty, but each path that does not throw overwrites it before return.
            string conf = string.Empty;

            switch (type)
            {
                case ComparisonSide.Database:
                    conf = SourceControlSR.DataSourceTypeDatabase;
                    break;
                case ComparisonSide.DatabaseFolder:
                    conf = SourceControlSR.DataSourceTypeDatabaseFolder;
                    break;
                case ComparisonSide.SourceFolder:
                    conf = SourceControlSR.DataSourceTypeSourceFolder;
                    break;
                default:
                    // Only Database, DatabaseFolder and SourceFolder are mapped; any other side,
                    // such as an undefined value cast to the enum, fails here with that value as
                    // the message.
                    throw new ArgumentException(type.ToString());
            }

            return conf;
        }

        /// <summary>
        /// Localizes the task information for the specified source control task.
        /// </summary>
        /// <param name="task">The source control task.</param>
        /// <returns>The localized string representation of the task information.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LTaskInformation(ITaskItem task)
        {
            // Each case returns or throws directly, so no case falls through to the next.
            switch (task.TaskId())
            {
                case ServiceKey.Refresh:
                    // Refresh has one fixed string per side, chosen by the side the task started
                    // from; Finished is not consulted.
                    switch (task.Started())
                    {
                        case ComparisonSide.Database:
                            return SourceControlSR.TaskInfoRefreshDatabaseRepository;
                        case ComparisonSide.DatabaseFolder:
                            return SourceControlSR.TaskInfoRefreshDatabaseFolderRepository;
                        case ComparisonSide.SourceFolder:
                            return SourceControlSR.TaskInfoRefreshSourceFolderRepository;
                        default:
                            throw new ArgumentException(task.Started().ToString());
                    }

                case ServiceKey.Compare:
                    // The format receives two arguments in order, the started side then the
                    // finished side, e.g. Database then SourceFolder; an unmapped side on either
                    // end throws from GetDataSourceTypeName.
                    return string.Format(SourceControlSR.TaskInfoCompare,
                        GetDataSourceTypeName(task.Started()), GetDataSourceTypeName(task.Finished()));

                case ServiceKey.Synchronize:
                    return string.Format(SourceControlSR.TaskInfoSynchronize,
                        GetDataSourceTypeName(task.Started()),
                        GetDataSourceTypeName(task.Finished()));

                case ServiceKey.Checkout:
                    return SourceControlSR.TaskInfoCheckout;

                case ServiceKey.Checkin:
                    return SourceControlSR.TaskInfoCheckin;

                case ServiceKey.BuildDependencies:
                    // Dependency tasks name only the side they started from.
                    return string.Format(SourceControlSR.TaskInfoBuildDependencies,
                        GetDataSourceTypeName(task.Started()));

                case ServiceKey.GetAdditionalDependencies:
                    return string.Format(SourceControlSR.TaskInfoGetAdditionalDependencies,
                        GetDataSourceTypeName(task.Started()));

                case ServiceKey.Revert:
                    return SourceControlSR.TaskInfoRevert;

                case ServiceKey.Undo:
                    // Undo maps to the shared other-operations text.
                    return SourceControlSR.TaskInfoOtherOperations;

                case ServiceKey.OneWayCompare:
                    return SourceControlSR.TaskInfoOneWayCompare;
                case ServiceKey.ThreeWayCompare:
                    return SourceControlSR.TaskInfoThreeWayCompare;

                case ServiceKey.SyncLink:
                    // Sync-link text comes from the algorithm held in the task's context, not from
                    // its sides.
                    return GetAlgorithmTypeName(task.Context());

                default:
                    // Task ids without a case throw with the id's name as the message.
                    throw new ArgumentException(task.TaskId().ToString());
            }
        }

        /// <summary>
        /// Localizes the algorithm type.
        /// </summary>
        /// <param name="type">The algorithm type.</param>
        /// <returns>The localized string representation of the algorithm type.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAlgorithmTypeName(AlgorithmType type)
        {
            switch (type)
            {
                case AlgorithmType.Refresh:
                    return SourceControlSR.AlgorithmTypeRefresh;

                case AlgorithmType.Checkout:
                    return SourceControlSR.AlgorithmTypeCheckout;

                case AlgorithmType.Checkin:
                    return SourceControlSR.AlgorithmTypeCheckin;

                case AlgorithmType.Revert:
                    return SourceControlSR.AlgorithmTypeRevert;

                case AlgorithmType.BuildDependencies:
                    return SourceControlSR.AlgorithmTypeDependencies;

                // Adding to and removing from the repository share a single label.
                case AlgorithmType.AddToRepository:
                case AlgorithmType.RemoveFromRepository:
                    return SourceControlSR.AlgorithmItemUpdateDf;

                case AlgorithmType.Undo:
                    return SourceControlSR.AlgorithmTypeUndo;
                default:
                    // Any other algorithm type throws with its name as the message.
                    throw new ArgumentException(type.ToString());
            }
        }

        #endregion Localization Methods
    }
}
