/*
 * Computes max, min, sum, average, count and distinct over a grid selection and shows them through
 * six summary item view models. Calculate first cancels any calculation still running. It then
 * passes the selected cells, wrapped in an enumerator that turns SQL and CLR values into plain
 * long, double, decimal, trimmed text and similar forms, to the service host along with six query
 * objects, and awaits the result. It then copies each query's result into its item inside a view
 * update bracket and refreshes the view. The tasks dictionary pairs each pending task with its
 * cancellation source so that later calls and CancelOperation can cancel it.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.Integration.Interfaces;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using DevExpress.Mvvm.POCO;

#endregion

namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
    /// <summary>
    /// View model for the aggregates view
    /// </summary>
    public class AggregatesViewModel
    {
        #region Fields

        //	Digits after decimal separator
        private const int DecimalLength = 28;
        /// <summary>
        /// Holds each calculation task still pending with the source that can cancel it. Calculate
        /// adds an entry before awaiting and removes it in its finally block.
        /// </summary>
        private Dictionary<Task, CancellationTokenSource> tasks;
        

        #endregion

        public AggregatesViewModel()
        {
            tasks = new Dictionary<Task, CancellationTokenSource>();

            Max = ViewModelSource.Create<SummaryItemViewModel>();
            Max.Caption = "MAX: ";

            Min = ViewModelSource.Create<SummaryItemViewModel>();
            Min.Caption = "MIN: ";

            Avg = ViewModelSource.Create<SummaryItemViewModel>();
            Avg.Caption = "AGV: ";

            Count = ViewModelSource.Create<SummaryItemViewModel>();
            Count.Caption = "COUNT: ";

            Sum = ViewModelSource.Create<SummaryItemViewModel>();
            Sum.Caption = "SUM: ";

            Distinct = ViewModelSource.Create<SummaryItemViewModel>();
            Distinct.Caption = "DISTINCT: ";
        }

        #region Properties

        internal AggregatesView View { get; set; }

        public SummaryItemViewModel Max { get; private set; }
        public SummaryItemViewModel Min { get; private set; }
        public SummaryItemViewModel Avg { get; private set; }
        public SummaryItemViewModel Count { get; private set; }
        public SummaryItemViewModel Sum { get; private set; }
        public SummaryItemViewModel Distinct { get; private set; }

        #endregion

        #region MVVM commands

        /// <summary>
        /// The setter writes one text to all six items at once, while the getter reads only Max.
        /// </summary>
        internal string Value
        {
            get
            {
                return Max.Value;
            }
            set
            {
                Max.Value = Min.Value = Sum.Value = Avg.Value = Count.Value = Distinct.Value = value;
            }
        }

        /// <summary>
        /// Each item is asked to update, so all six follow a style change.
        /// </summary>
        public void StyleChanged()
        {
            Max.Update();
            Min.Update();
            Sum.Update();
            Avg.Update();
            Count.Update();
            Distinct.Update();
        }

        internal void CloseView()
        {
            View.CloseView();
        }

        /// <summary>
        /// Being async void, this method catches every failure itself so that none reaches the
        /// caller. A newer call cancels older ones rather than waiting for them.
        /// </summary>
        internal async void Calculate(ISelectionManager selection)
        {
            // Cancel old till add new tasks.
            foreach (var task in tasks)
            {
                // Only sources of tasks that are neither canceled nor completed are signalled.
                // Each canceled call then removes and disposes its own entry in its finally block.
                if (!task.Key.IsCanceled && !task.Key.IsCompleted)
                    task.Value.Cancel();
            }

            var cts = new CancellationTokenSource();

            // The array order fixes the indices read below: 0 sum, 1 MinMaxQuery(true) for Max, 2
            // MinMaxQuery(false) for Min, 3 average, 4 distinct, 5 count.
            var queries = new Query[]
            {
                new SumQuery(),
                new MinMaxQuery(true),
                new MinMaxQuery(false),
                new AvgQuery(),
                new DistinctQuery(),
                new CountQuery()
            };

            var task1 = Singleton<ServiceHost>.Instance.CalculateValue(new Reader(selection.Cells), queries, cts.Token);
            // The task is registered before the await so that a later Calculate or CancelOperation
            // can reach cts while this call is pending.
            tasks.Add(task1, cts);

            try
            {
                await task1;
                // The type comes from the first non-null cell and goes only to the value-typed
                // results. Count and Distinct get null instead.
                var valueType = GetValueType(selection.Cells);

                // EndUpdate sits in a finally block so the view leaves update mode even if a
                // SetResult throws.
                View.BeginUpdate();
                try
                {
                    Max.SetResult(queries[1], valueType);
                    Min.SetResult(queries[2], valueType);
                    Sum.SetResult(queries[0], valueType);
                    Avg.SetResult(queries[3], valueType);
                    Count.SetResult(queries[5], null);
                    Distinct.SetResult(queries[4], null);
                }
                finally
                {
                    View.EndUpdate();
                }
                View.Refresh();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Cancellation is ignored by the empty catch above, and any other failure goes to
                // the shell's exception handler.
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                // This runs on success, cancellation and failure alike, so the dictionary keeps
                // only calls that are still pending.
                tasks[task1].Dispose();
                tasks.Remove(task1);
            }
        }

        /// <summary>
        /// Every pending calculation is cancelled, using the same check as Calculate, and no new
        /// one is started.
        /// </summary>
        internal void CancelOperation()
        {
            foreach (var task in tasks)
            {
                if (!task.Key.IsCanceled && !task.Key.IsCompleted)
                    task.Value.Cancel();
            }
        }

        /// <summary>
        /// Returns null when there are no cells or every value is null. For cells holding null then
        /// 5, the type of 5 is returned.
        /// </summary>
        private static Type GetValueType(IEnumerable<IGridCell> cells)
        {
            foreach (var item in cells)
            {
                var value = item.GetValue();
                if (value != null)
                    return value.GetType();
            }

            return null;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A non-generic enumerable for the service host. Each GetEnumerator call starts a new pass
        /// over the cells with a fresh ReaderEnumerator.
        /// </summary>
        private class Reader : IEnumerable
        {
            IEnumerable<IGridCell> cells;

            public Reader(IEnumerable<IGridCell> cells)
            {
                this.cells = cells;
            }

            public IEnumerator GetEnumerator()
            {
                return new ReaderEnumerator(cells);
            }
        }

        private class ReaderEnumerator : IEnumerator
        {
            private IEnumerator<IGridCell> enumerator;

            public ReaderEnumerator(IEnumerable<IGridCell> cells)
            {
                enumerator = cells.GetEnumerator();
            }

            public object Current { get; private set; }

            /// <summary>
            /// Each cell value is converted as it is read, so Current holds the converted value,
            /// not the raw cell value.
            /// </summary>
            public bool MoveNext()
            {
                if (enumerator.MoveNext())
                {
                    Current = GetReaderValue(enumerator.Current.GetValue());
                    return true;
                }
                return false;
            }

            public void Reset()
            {
                enumerator.Reset();
                // Current reads null after a reset until the next MoveNext.
                Current = null;
            }

            /// <summary>
            /// SQL nulls become null. Integer kinds widen to long, while SqlBoolean and bool become
            /// 1 or 0 as long. SqlSingle and SqlDouble become double and SqlMoney becomes decimal.
            /// Binary becomes hex text, GUIDs become text and strings are trimmed. Anything
            /// unmatched is returned unchanged.
            /// </summary>
            private static object GetReaderValue(object value)
            {
                // This check comes first so that none of the Value reads below runs on a SQL null,
                // where SqlTypes throw SqlNullValueException.
                if (value is INullable nullable && nullable.IsNull)
                    return null;

                if (value is SqlBoolean)
                {
                    var temp = (SqlBoolean) value;
                    return temp.Value ? 1L : 0;
                }

                if (value is SqlByte)
                {
                    var temp = (SqlByte) value;
                    return (long)temp.Value;
                }

                if (value is SqlInt32)
                {
                    var temp = (SqlInt32) value;
                    return (long)temp.Value;
                }

                if (value is SqlInt64)
                {
                    var temp = (SqlInt64) value;
                    return temp.Value;
                }

                if (value is SqlInt16)
                {
                    var temp = (SqlInt16) value;
                    return (long)temp.Value;
                }

                if (value is SqlSingle)
                {
                    var temp = (SqlSingle) value;
                    return (double)temp.Value;
                }

                if (value is SqlDouble)
                {
                    var temp = (SqlDouble) value;
                    return temp.Value;
                }

                if (value is SqlMoney)
                {
                    var temp = (SqlMoney) value;
                    return temp.Value;
                }

                if (value is SqlDecimal)
                {
                    var temp = (SqlDecimal) value;
                    // A SqlDecimal that fits System.Decimal is returned as decimal. A larger one
                    // is returned as the SqlDecimal itself.
                    if (Dec(ref temp, out var result))
                        return result;
                    return temp;
                }

                if (value is DateTime)
                    return (DateTime) value;

                if (value is TimeSpan)
                    return (TimeSpan) value;

                if (value is DateTimeOffset)
                    return (DateTimeOffset) value;

                if (value is SqlDateTime)
                    return (SqlDateTime) value;

                if (value is SqlBinary)
                    return MiscUtils.ToHex(((SqlBinary) value).Value, false);

                if (value is SqlGuid)
                    return ((SqlGuid) value).Value.ToString();

                if (value is string)
                    return ((string) value).Trim();

                // Raw byte arrays are decoded as text with the default encoding, unlike SqlBinary
                // above, which becomes hex.
                if (value is byte[])
                    return System.Text.Encoding.Default.GetString((byte[])value);

                if (value is SqlString)
                    return ((SqlString) value).Value.Trim();

                if (value is Int16)
                    return (long)(Int16) value;

                if (value is Int32)
                    return (long)(Int32) value;

                if (value is Guid)
                    return value.ToString();

                if (value is Boolean)
                    return (bool) value ? 1L : 0L;

                return value;
            }
        }

        /// <summary>
        /// Reports whether the SqlDecimal fits System.Decimal. The fourth 32-bit data word must be
        /// zero, leaving 96 bits, and the scale must not exceed 28. Because &amp;&amp; binds
        /// tighter than ||, either failure alone rejects the value. For example, a scale of 30
        /// returns false with res left at 0.
        /// </summary>
        private static bool Dec(ref SqlDecimal val, out decimal res)
        {
            //	data[0]..data[2]: low 96 bit of value
            if (val.Data.Length >= 4 && val.Data[3] != 0 || val.Scale > DecimalLength)
            {
                res = default;
                return false;
            }

            res = val.Value;
            return true;
        }

        #endregion
    }
}
