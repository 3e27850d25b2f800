/*
 * Holds execution counters for one plan operator, either read from one data-reader row or merged
 * from several such entries into one summary. The reader constructor copies values from fixed
 * column positions and leaves a property at its default when its column is null. The list
 * constructor takes the node and operator name from the first entry and sums row counts. It keeps
 * the earliest start times and the latest end times, and sets ThreadId to 0 for the merged result.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace Devart.SytaTor.SqlServer.Profiler
{
    [DebuggerDisplay("{PhysicalOperatorName} Node ID:{NodeId} Thread ID:{ThreadId}")]
    internal class OperatorCounterInfo
    {
        /// <summary>
        /// Columns are read by fixed position, so the query must return them in this order;
        /// positions 0 to 3, 7, 16, 17 and 21 to 23 are never read. A null column leaves a nullable
        /// property null, but ElapsedTime, CpuTime and ThreadId are not nullable and stay 0.
        /// </summary>
        public OperatorCounterInfo(IDataReader reader)
        {
            if (!reader.IsDBNull(4))
            {
                PhysicalOperatorName = reader.GetString(4);
            }
            if (!reader.IsDBNull(5))
            {
                NodeId = reader.GetInt32(5);
            }
            if (!reader.IsDBNull(6))
            {
                ThreadId = reader.GetInt32(6);
            }
            if (!reader.IsDBNull(8))
            {
                RowCount = (ulong)reader.GetInt64(8);
            }
            if (!reader.IsDBNull(9))
            {
                RewindCount = reader.GetInt64(9);
            }
            if (!reader.IsDBNull(10))
            {
                RebindCount = reader.GetInt64(10);
            }
            if (!reader.IsDBNull(11))
            {
                EndOfScanCount = reader.GetInt64(11);
            }
            if (!reader.IsDBNull(12))
            {
                EstimateRowCount = (ulong)reader.GetInt64(12);
            }
            if (!reader.IsDBNull(13))
            {
                FirstActiveTime = reader.GetInt64(13);
            }
            if (!reader.IsDBNull(14))
            {
                LastActiveTime = reader.GetInt64(14);
            }
            if (!reader.IsDBNull(15))
            {
                OpenTime = reader.GetInt64(15);
            }
            if (!reader.IsDBNull(18))
            {
                CloseTime = reader.GetInt64(18);
            }
            if (!reader.IsDBNull(19))
            {
                ElapsedTime = reader.GetInt64(19);
            }
            if (!reader.IsDBNull(20))
            {
                CpuTime = reader.GetInt64(20);
            }
            if (!reader.IsDBNull(24))
            {
                ScanCount = reader.GetInt64(24);
            }
            if (!reader.IsDBNull(25))
            {
                LogicalReadCount = reader.GetInt64(25);
            }
            if (!reader.IsDBNull(26))
            {
                PhysicalReadCount = reader.GetInt64(26);
            }
            if (!reader.IsDBNull(27))
            {
                ReadAheadCount = reader.GetInt64(27);
            }
            if (!reader.IsDBNull(28))
            {
                WritePageCount = reader.GetInt64(28);
            }
        }

        /// <summary>
        /// The list must have at least one entry, because element 0 is read without a check and an
        /// empty list throws ArgumentOutOfRangeException. Rewind, rebind, end-of-scan, scan and
        /// page counters, ElapsedTime and CpuTime are not copied, so they keep their defaults.
        /// </summary>
        public OperatorCounterInfo(List<OperatorCounterInfo> operators)
        {
            OperatorCounterInfo first = operators[0];

            // A merged entry spans several threads, so it gets 0 instead of any one thread's id.
            ThreadId = 0;
            NodeId = first.NodeId;
            PhysicalOperatorName = first.PhysicalOperatorName;

            for (int i = 0; i < operators.Count; i++)
            {
                var op = operators[i];
                // Null entries are skipped, so a sum stays null only when every entry is null; for
                // example, RowCount values 10, null and 5 merge to 15.
                if (op.RowCount != null)
                {
                    if (RowCount == null)
                        RowCount = op.RowCount;
                    else
                        RowCount = RowCount + op.RowCount;
                }
                if (op.EstimateRowCount != null)
                {
                    if (EstimateRowCount == null)
                        EstimateRowCount = op.EstimateRowCount;
                    else
                        EstimateRowCount = EstimateRowCount + op.EstimateRowCount;
                }
                // The first active time takes the minimum and the last active time takes the
                // maximum, so entries spanning 100 to 300 and 150 to 400 merge to 100 to 400.
                if (op.FirstActiveTime != null)
                {
                    if (FirstActiveTime == null)
                        FirstActiveTime = op.FirstActiveTime;
                    else if (FirstActiveTime > op.FirstActiveTime)
                        FirstActiveTime = op.FirstActiveTime;
                }
                if (op.LastActiveTime != null)
                {
                    if (LastActiveTime == null)
                        LastActiveTime = op.LastActiveTime;
                    else if (LastActiveTime < op.LastActiveTime)
                        LastActiveTime = op.LastActiveTime;
                }
                // Open and close times also skip zero, so an entry with OpenTime 0 cannot pull the
                // minimum down to 0; if every entry is 0 or null, the result stays null.
                if ((op.OpenTime != null) && (op.OpenTime > 0))
                {
                    if (OpenTime == null)
                        OpenTime = op.OpenTime;
                    else if (OpenTime > op.OpenTime)
                        OpenTime = op.OpenTime;
                }
                if ((op.CloseTime != null) && (op.CloseTime > 0))
                {
                    if (CloseTime == null)
                        CloseTime = op.CloseTime;
                    else if (CloseTime < op.CloseTime)
                        CloseTime = op.CloseTime;
                }
            }
        }

        public long? FirstActiveTime { get; private set; }
        public long? LastActiveTime { get; private set; }
        public long? OpenTime { get; private set; }
        public long? CloseTime { get; private set; }
        public string PhysicalOperatorName { get; private set; }
        public int? NodeId { get; private set; }
        public int ThreadId { get; private set; }
        public ulong? RowCount { get; private set; }
        public long? RewindCount { get; private set; }
        public long? RebindCount { get; private set; }
        public long? EndOfScanCount { get; private set; }
        public ulong? EstimateRowCount { get; private set; }
        public long ElapsedTime { get; private set; }
        public long CpuTime { get; private set; }
        public long? ScanCount { get; private set; }
        public long? LogicalReadCount { get; private set; }
        public long? PhysicalReadCount { get; private set; }
        public long? ReadAheadCount { get; private set; }
        public long? WritePageCount { get; private set; }
    }
}
