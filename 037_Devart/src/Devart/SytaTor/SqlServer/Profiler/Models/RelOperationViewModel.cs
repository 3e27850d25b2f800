/*
 * Wraps one relational operator of a SQL Server query plan as a tree node and derives the estimate
 * columns shown for it. The constructor stores the operator and the plan root's subtree cost,
 * picks an icon and copies the per-operator estimates. Percentages stay zero until
 * UpdateTotalValues supplies the plan-wide CPU and I/O totals. Children come from a RelOp property
 * found by reflection on the operator's item and are built through ViewModelBuider with the same
 * root cost, so every node of one plan divides by a shared total. Actual rows and data sizes fall
 * back to the first child when the operator records none.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using DevExpress.XtraTreeList;

    /// <summary>
    /// Represents an info view model for a relational operation.
    /// </summary>
    internal class RelOperationViewModel : BaseInfoViewModel
    {
        private RelOpType operation;
        /// <summary>
        /// Computed once in the constructor; later reads of ImageIndex return this cached value.
        /// </summary>
        private int imageIndex;

        // Base values of model.
        private double totalSubtreeCost;

        // Total values of plan node
        private double totalCPUCostValue;
        /// <summary>
        /// Plan-wide CPU and I/O totals supplied only through UpdateTotalValues, used as
        /// denominators for the CPU and I/O percentages.
        /// </summary>
        private double totalIOCostValue;

        // Est values of plan node
        private double estimatedCPUCostValue;
        private double estimatedIOCostValue;
        private double estimatedExecutions;
        /// <summary>
        /// The operator's own cost, meaning its subtree cost minus its children's; filled by
        /// UpdateOperatorCostValue, not by the constructor.
        /// </summary>
        private double estimatedOperatorCostValue;

        // Est values for presenter
        private ulong estimatedRows;
        private double estimatedRowSize;
        private double estimatedDataSize;

        /// <summary>
        /// Holds the physical operator name; GetImageIndex uses it as a field name on
        /// ImageConstsProfiler and StatementValue turns it into the display label.
        /// </summary>
        private string statementValue;

        /// <summary>
        /// These ratios are set only by UpdatePercentValues, so they keep their default of zero
        /// until UpdateTotalValues has run.
        /// </summary>
        private double estimatedPercentCPUCostValue;
        private double estimatedPercentIOCostValue;
        private double estimatedPercentOperatorCostValue;

        #region Constructors

        /// <summary>
        /// totalSubtreeCost is the estimated subtree cost of the plan's root operator; children
        /// receive it unchanged.
        /// </summary>
        public RelOperationViewModel(RelOpType operation, double totalSubtreeCost)
        {
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            this.operation = operation;
            this.totalSubtreeCost = totalSubtreeCost;

            // Must be assigned before GetImageIndex runs, because the image lookup searches for a
            // field with this name.
            statementValue = operation.PhysicalOpName;

            imageIndex = GetImageIndex();
            // UpdateValues copies only the raw estimates; the operator cost and percentages need
            // the plan totals from UpdateTotalValues.
            UpdateValues();
        }

        #endregion

        #region Properties

        public RelOpType Operation => operation;

        /// <summary>
        /// Follows the chain of first children until an operator with specified actual rows is
        /// found; a leaf or a first child that is not a RelOperationViewModel ends the walk with
        /// false. Later children are never inspected.
        /// </summary>
        public bool HasActualRows
        {
            get
            {
                if (operation.ActualRowsSpecified)
                    return true;

                var childNodes = GetChildNodes();
                if (childNodes == null || childNodes.Count == 0)
                    return false;

                var relOperationModel = childNodes[0] as RelOperationViewModel;
                if (relOperationModel == null)
                    return false;

                return relOperationModel.HasActualRows;
            }
        }

        public override bool HasWarnings => operation.Warnings != null;

        /// <summary>
        /// Same first-child walk as HasActualRows, returning the first specified actual row count
        /// found, or zero.
        /// </summary>
        public ulong ActualRows
        {
            get
            {
                if (operation.ActualRowsSpecified)
                    return operation.ActualRows;

                var childNodes = GetChildNodes();
                if (childNodes == null || childNodes.Count == 0)
                    return 0;

                var relOperationModel = childNodes[0] as RelOperationViewModel;
                if (relOperationModel == null)
                    return 0;

                return relOperationModel.ActualRows;
            }
        }

        /// <summary>
        /// Actual rows times average row size, for example 1,000 rows of 24 bytes gives 24,000;
        /// when this operator records no actual rows, the first child's value is used through the
        /// same walk.
        /// </summary>
        public double ActualDatafowSize
        {
            get
            {
                if (operation.ActualRowsSpecified)
                    return operation.AvgRowSize * operation.ActualRows;

                var childNodes = GetChildNodes();
                if (childNodes == null || childNodes.Count == 0)
                    return 0.0;

                var relOperationModel = childNodes[0] as RelOperationViewModel;
                if (relOperationModel == null)
                    return 0.0;

                return relOperationModel.ActualDatafowSize;
            }
        }

        /// <summary>
        /// Hash matches, sorts, RID lookups, table scans and both clustered and non-clustered index
        /// scans count as resource consuming; a clustered index seek counts only when its item has
        /// Lookup specified and set.
        /// </summary>
        public bool IsResourceConsumingOperation()
        {
            if (operation.PhysicalOp == PhysicalOpType.HashMatch)
                return true;

            if (operation.PhysicalOp == PhysicalOpType.Sort)
                return true;

            if (operation.PhysicalOp == PhysicalOpType.RIDLookup)
                return true;

            if (operation.PhysicalOp == PhysicalOpType.ClusteredIndexSeek)
            {
                IndexScanType indexScan = (IndexScanType)operation.Item;
                return indexScan.LookupSpecified && indexScan.Lookup;
            }
            else if (operation.PhysicalOp == PhysicalOpType.TableScan)
                return true;
            else if (operation.PhysicalOp == PhysicalOpType.IndexScan || operation.PhysicalOp == PhysicalOpType.ClusteredIndexScan)
                return true;

            return false;
        }
        #endregion

        /// <summary>
        /// Called with the plan-wide CPU and I/O estimates; it recomputes the operator's own cost,
        /// all three percentages and the operator's EstimatedOperatorCost text.
        /// </summary>
        public void UpdateTotalValues(double totalCPUValue, double totalIOValue)
        {
            totalCPUCostValue = totalCPUValue;
            totalIOCostValue = totalIOValue;
            UpdatePercentValues();
        }

        /// <summary>
        /// Description is keyed by the PhysicalOp enum name and ShortDescription by the
        /// PhysicalOpName string, each plus a suffix; ResourceManager.GetString returns null when
        /// no such entry exists.
        /// </summary>
        public override string Description => MsSqlProfilerSR.ResourceManager.GetString($"{operation.PhysicalOp.ToString()}Description");

        public override string ShortDescription => MsSqlProfilerSR.ResourceManager.GetString($"{operation.PhysicalOpName}ShortDescription");

        public override int ImageIndex => imageIndex;

        /// <summary>
        /// Builds the display name of the operator and may append the index kind of the first
        /// referenced object in parentheses, depending on that kind and on where PhysicalOp falls
        /// in two ranges of the enum's declared order.
        /// </summary>
        public override object StatementValue
        {
            get
            {
                var displayName = BasePropertyDescriptor.GetDisplayName(statementValue, false);

                var objects = GetObjects();
                if (objects == null || objects.Length == 0)
                    return displayName;

                // Only the first referenced object decides the suffix, even when several objects
                // are listed.
                var kind = objects[0].IndexKind;

                if (kind == IndexKindType.None)
                    return displayName;

                // First check: any kind other than Clustered or ViewClustered is appended when the
                // operator lies between Sort and ClusteredIndexUpdate in enum order, for example '
                // (NonClustered)'.
                switch (kind)
                {
                    case IndexKindType.Clustered:
                    case IndexKindType.ViewClustered:
                        break;
                    default:
                    {
                        if (PhysicalOpType.Sort <= operation.PhysicalOp && operation.PhysicalOp <= PhysicalOpType.ClusteredIndexUpdate)
                            return $"{displayName} ({kind})";
                    } break;
                }

                // Second check: any kind other than NonClustered or ViewNonClustered is appended
                // when the operator lies between NestedLoops and StreamAggregate, so a Clustered
                // kind there gives ' (Clustered)'; otherwise the plain name is returned.
                switch (kind)
                {
                    case IndexKindType.NonClustered:
                    case IndexKindType.ViewNonClustered:
                        break;
                    default:
                    {
                        if (PhysicalOpType.NestedLoops <= operation.PhysicalOp && operation.PhysicalOp <= PhysicalOpType.StreamAggregate)
                            return $"{displayName} ({kind})";
                    }
                    break;
                }

                return displayName;
            }
        }

        /// <summary>
        /// Text of the first referenced object, or null when the operator references none.
        /// </summary>
        public override object ObjectValue
        {
            get
            {
                var objects = GetObjects();

                return (objects == null || objects.Length == 0) ? null : objects[0].ToString();
            }
        }

        public override double EstCPUPercentCostValue => estimatedPercentCPUCostValue;

        public override double EstIOPercentCostValue => estimatedPercentIOCostValue;

        public override double EstOperatorPercentCostValue => estimatedPercentOperatorCostValue;

        /// <summary>
        /// Share of the plan root's cost, for example a subtree cost of 0.5 under a root cost of
        /// 2.0 gives 0.25.
        /// </summary>
        public override double EstSubtreeCostValue => Operation.EstimatedTotalSubtreeCost / totalSubtreeCost;

        public override double EstCPUCostValue => estimatedCPUCostValue;

        public override double EstIOCostValue => estimatedIOCostValue;

        public override double EstOperatorCostValue => estimatedOperatorCostValue;

        public override double EstTotalCostValue => Operation.EstimatedTotalSubtreeCost;

        public override ulong EstRows => estimatedRows;

        public override double EstRowSize => Operation.AvgRowSize;

        /// <summary>
        /// Average row size times estimated rows per execution times estimated executions, for
        /// example 100 bytes × 50 rows × 4 executions gives 20,000.
        /// </summary>
        public override double EstDataSize => Operation.AvgRowSize * Operation.EstimateRows * estimatedExecutions;

        public UnitByte EstDataSizeInUnitByte => ProfilerUtils.ConvertToUnitByte(EstDataSize);

        /// <summary>
        /// Maps grid column names to values; an unknown column leaves CellData untouched. EstCost
        /// shows the operator's share of the root cost, while EstTotalCost shows the operator's own
        /// absolute cost.
        /// </summary>
        public override void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            var fieldName = info.Column.Name;

            switch (fieldName)
            {
                case "Statement":
                    info.CellData = StatementValue;
                    break;

                case "Object":
                    info.CellData = ObjectValue;
                    break;

                case "EstCost":
                    info.CellData = EstOperatorPercentCostValue;
                    break;

                case "ActualRows":
                    info.CellData = Operation.ActualRows;
                    break;

                case "EstRows":
                    info.CellData = Operation.EstimateRows;
                    break;

                case "ActualExecutions":
                    // Only the first run-time entry's execution count is shown; with no run-time
                    // information the cell gets 0.
                    info.CellData = Operation.RunTimeInformation == null ? 0 : Operation.RunTimeInformation[0].ActualExecutions;
                    break;

                case "EstExecutions":
                    info.CellData = Operation.EstimatedExecutions;
                    break;

                case "EstCPUCost":
                    info.CellData = EstCPUCostValue;
                    break;

                case "EstIOCost":
                    info.CellData = EstIOCostValue;
                    break;

                case "ActualDataSize":
                    info.CellData = ActualDatafowSize;
                    break;

                case "EstDataSize":
                    info.CellData = EstDataSize;
                    break;

                case "Parallel":
                    info.CellData = Operation.Parallel;
                    break;

                case "Ordered":
                {
                    IndexScanType indexScan = Operation.Item as IndexScanType;
                    // Items that are not index scans report false rather than leaving the cell
                    // empty.
                    info.CellData = indexScan != null && indexScan.Ordered;
                }
                    break;

                case "ActualRebinds":
                    info.CellData = Operation.ActualRebinds;
                    break;

                case "EstRebinds":
                    info.CellData = Operation.EstimateRebinds;
                    break;

                case "ActualRewinds":
                    info.CellData = Operation.ActualRewinds;
                    break;

                case "EstRewinds":
                    info.CellData = Operation.EstimateRewinds;
                    break;

                case "Partitioned":
                    info.CellData = Operation.Partitioned;
                    break;

                case "EstTotalCost":
                    info.CellData = EstOperatorCostValue;
                    break;

                case "EstSubtreeCost":
                    info.CellData = EstSubtreeCostValue;
                    break;
            }
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overrides to retrieve a collection of child nodes.
        /// </summary>
        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            // The operator's item is probed by reflection for a RelOp property; an item without
            // one, or with a null value, is treated as a leaf and yields null.
            RelOpBaseType rel = operation.Item;
            if (rel == null)
                return null;

            PropertyInfo item = rel.GetType().GetProperty("RelOp");
            if (item == null)
                return null;

            if (item.PropertyType == typeof(RelOpType))
            {
                object scalar = item.GetValue(rel, null);

                if (scalar == null)
                    return null;

                // The root cost is passed down unchanged so every descendant's subtree percentage
                // uses the same denominator.
                return new List<BaseInfoViewModel>(new BaseInfoViewModel[] { ViewModelBuider.CreateViewModel(scalar.GetType(), scalar, totalSubtreeCost) });
            }
            else if (item.PropertyType == typeof(RelOpType[]))
            {
                RelOpType[] scalar = (RelOpType[])item.GetValue(rel, null);
                List<BaseInfoViewModel> nodes = new List<BaseInfoViewModel>();

                for (int i = 0; i < scalar.Length; i++)
                    nodes.Add(ViewModelBuider.CreateViewModel(scalar[i].GetType(), scalar[i], totalSubtreeCost));

                return nodes;
            }

            // A RelOp property of any type other than RelOpType or RelOpType[] ends in
            // InvalidOperationException.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Checks in order: a clustered index seek marked as a lookup, then a column-store index
        /// scan, then a field on ImageConstsProfiler named after the physical operator; without a
        /// matching field a fixed index is returned.
        /// </summary>
        private int GetImageIndex()
        {
            if (operation.PhysicalOp == PhysicalOpType.ClusteredIndexSeek)
            {
                IndexScanType indexScan = operation.Item as IndexScanType;
                if (indexScan.LookupSpecified && indexScan.Lookup)
                    return 10267;
            }

            IndexScanType scan = operation.Item as IndexScanType;
            if (scan != null && scan.StorageSpecified && scan.Storage == StorageType.ColumnStore)
                return 10210;

            // Type.GetField without binding flags matches only public fields, by exact
            // case-sensitive name; GetValue(null) reads it as a static field.
            var field = typeof(ImageConstsProfiler).GetField(statementValue);

            return field != null ? (int)field.GetValue(null) : 10277;
        }

        /// <summary>
        /// Reads the item's Object property by reflection and normalises it to an array: an array
        /// is returned as is, a single object is wrapped in a one-element array, and a missing,
        /// unreadable or null value gives null.
        /// </summary>
        private ObjectType[] GetObjects()
        {
            var p = operation.Item.GetType().GetProperty("Object");

            if (p == null || p.CanRead == false)
                return null;

            if (p.PropertyType == typeof(ObjectType[]))
                return (ObjectType[])p.GetValue(operation.Item, null);

            var obj = (ObjectType)p.GetValue(operation.Item, null);

            return obj == null ? null : new ObjectType[] { obj };
        }

        private void UpdateValues()
        {
            estimatedExecutions = operation.EstimatedExecutions;

            try
            {
                // Estimated rows are per execution, so they are scaled by estimated executions:
                // 10.5 rows × 4 executions gives 42. Convert.ToUInt64 rounds to the nearest
                // integer and throws OverflowException outside the ulong range.
                estimatedRows = Convert.ToUInt64(operation.EstimateRows * operation.EstimatedExecutions);
            }
            catch (OverflowException)
            {
                estimatedRows = ulong.MaxValue;
            }

            estimatedCPUCostValue = operation.EstimateCPU;
            estimatedIOCostValue = operation.EstimateIO;
        }

        /// <summary>
        /// The operator cost is recomputed first because the operator percentage and the formatted
        /// text both depend on it.
        /// </summary>
        private void UpdatePercentValues()
        {
            UpdateOperatorCostValue();
            estimatedPercentCPUCostValue = estimatedCPUCostValue / totalCPUCostValue;
            estimatedPercentIOCostValue = estimatedIOCostValue / totalIOCostValue;
            estimatedPercentOperatorCostValue = estimatedOperatorCostValue / totalSubtreeCost;

            // The text is written back onto the plan operator itself; an own cost of 0.3 under a
            // root of 1.2 gives roughly "0.3 (25.0%)", with the percent layout depending on the
            // current culture.
            operation.EstimatedOperatorCost = string.Format("{0} ({1:P1})", estimatedOperatorCostValue.ToString("###0.0##############"), estimatedPercentOperatorCostValue);
        }

        /// <summary>
        /// Own cost is the subtree cost minus each child's EstTotalCostValue: 1.0 minus children of
        /// 0.6 and 0.3 leaves 0.1. With no children the whole subtree cost is the operator's own.
        /// </summary>
        private void UpdateOperatorCostValue()
        {
            estimatedOperatorCostValue = operation.EstimatedTotalSubtreeCost;
            var childNodes = GetChildNodes();
            if (childNodes != null && childNodes.Count != 0)
            {
                childNodes.ForEach(m => estimatedOperatorCostValue -= m.EstTotalCostValue);
                // Floored at zero so the own cost and its percentage never go negative.
                if (estimatedOperatorCostValue < 0.0)
                    estimatedOperatorCostValue = 0.0;
            }
        }
    }
}
