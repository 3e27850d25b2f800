/*
 * Describes one database to copy or move, including its source, target and redefined file sets. It
 * estimates how many progress steps that transfer will take.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Devart.SytaTor.SqlServer.DatabaseManagement;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    [DebuggerDisplay("{Operation} [{DatabaseName}], Override = {Override}")]
    internal class DatabaseOperationInfo
    {
        public string DatabaseName { get; set; }

        public string AttachAs { get; set; }

        public DatabaseFilesInfo SourceDatabaseInfo { get; set; }

        public DatabaseFilesInfo TargetDatabaseInfo { get; set; }

        public DatabaseFilesInfo RedefinedDatabaseInfo { get; set; }

        public TransferOperationTypes Operation { get; set; }

        /// <summary>
        /// Nullable, and only a true value adds the override steps below; null counts the same as
        /// false.
        /// </summary>
        public bool? TargetDatabaseExists { get; set; }

        public bool Override { get; set; }

        /// <summary>
        /// Worked example: source job needed, shared folder, Copy, 3 source files, no target
        /// database, 3 target files: 1 + 2 + 3 + 1 + 2 + 3 + 1 = 13 steps.
        /// </summary>
        internal int CalculateApproximateNumberOfSteps(bool hasSharedFolder)
        {
            // 1 is a generation of detach/attach script on source server
            var stepCount = 1;

            if (JobBuilder.NeedBuildSourceJob(hasSharedFolder, this))
            {
                // These two steps are counted only when JobBuilder decides a job must run on the
                // source server.
                stepCount += 2;

                if (hasSharedFolder)
                {
                    // Each file should be moved
                    stepCount += this.SourceDatabaseInfo.Files.Count;
                }

                if (this.Operation == TransferOperationTypes.Move)
                {
                    // A move adds one step per source file, while a copy adds a single step.
                    stepCount += this.SourceDatabaseInfo.Files.Count;
                }
                else
                {
                    stepCount += 1;
                }
            }

            stepCount += 2;

            if (this.TargetDatabaseExists == true && this.Override)
            {
                // detach all files and generate detach/attach script for custom data files
                stepCount += 1;
                // Counts each target file whose location also appears among the redefined files,
                // compared ordinally and so case-sensitively. A file adds at most one step however
                // many matches it has.
                for (int i = 0; i < this.TargetDatabaseInfo.Files.Count; i++)
                {
                    string fileLocation = this.TargetDatabaseInfo.Files[i].Location;
                    if (this.RedefinedDatabaseInfo.Files.FirstOrDefault(f => String.Equals(f.Location, fileLocation, StringComparison.Ordinal)) != null)
                    {
                        stepCount++;
                    }
                }

                // Attach redefined files
                stepCount += this.RedefinedDatabaseInfo.Files.Count;
            }

            // Attach target files
            stepCount += this.TargetDatabaseInfo.Files.Count;

            // Apply scripts for custom files
            stepCount++;

            return stepCount;
        }
    }
}
