/*
 * Shows a query execution plan as a read-only tree list with one column per plan figure, built on
 * a base plan control. InitializeTreeList creates and formats the twenty columns and hooks cell
 * drawing, and the constructor then attaches a tooltip controller to the same tree list. ShowInfo
 * sets whether the actual-statistics columns are visible before passing the element to the base
 * display, and refits column widths only when the bound data changes. Cell drawing and tooltips
 * skip the Statement and Object columns and pass every other cell's row view model to
 * ProfilerUtils, which decides highlighting or a warning title.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.SqlServer.Profiler;
using Devart.SytaTor.SqlServer.Profiler.Models;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.ViewInfo;
using Devart.Shell;
using Devart.Shell.Common.Document;

namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// UserControl representing the execution plan tree.
	/// </summary>
	public class ExecutionPlanView : ExecutionPlanControl
	{
		#region Private fields
		/// <summary>
		/// Created in the constructor and assigned to treeList; its GetActiveObjectInfo handler
		/// decides when a cell tooltip carries a warning title.
		/// </summary>
		private ToolTipController toolTipController;

		#region Columns
		private TreeListColumn columnStatement;
		private TreeListColumn columnObject;
		private TreeListColumn columnCost;
		private TreeListColumn columnActualRows;
		private TreeListColumn columnEstRows;
		private TreeListColumn columnActualExecutions;
		private TreeListColumn columnEstExecutions;
		private TreeListColumn columnCPU;
		private TreeListColumn columnIO;
		private TreeListColumn columnActualDataSize;
		private TreeListColumn columnEstDataSize;
		private TreeListColumn columnParallel;
		private TreeListColumn columnOrdered;
		private TreeListColumn columnActualRebinds;
		private TreeListColumn columnEstRebinds;
		private TreeListColumn columnActualRewinds;
		private TreeListColumn columnEstRewinds;
		private TreeListColumn columnPartitioned;
		private TreeListColumn columnOperator;
		private TreeListColumn columnSubTree;
		#endregion
		#endregion
		#region Constructor

		/// <summary>
		/// Used by GetEntityDescription, which sets the document window's selected object to the
		/// plan node being described.
		/// </summary>
		private SqlProfilerControl profilerControl;
		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutionPlanView" /> class.
		/// </summary>
		public ExecutionPlanView(SqlProfilerControl profilerControl)
			: base("SqlProfiler")
		{
            // Stored before anything else so that GetEntityDescription can reach the document
            // window.
            this.profilerControl = profilerControl;
            // Reads treeList, so the tree list must already exist when this constructor body runs.
            InitializeToolTipController();
		}

        /// <summary>
        /// Shows information about objects on the treeList
        /// </summary>
        /// <param name="profilerResult">Current selected ProfilerResult</param>
        /// <param name="element">Element which information should be shown</param>
        /// <param name="headerText">Header text</param>
        public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
        {
            // element.Data is cast with as, so data that is not a StmtInfoViewModel reaches
            // GetUpdatedModelsList as null; the actual columns are shown only when ProfilerUtils
            // finds actual values in the statement's models.
            bool isActualSpecified = ProfilerUtils.IsActualSpecified(ProfilerUtils.GetUpdatedModelsList(element.Data as StmtInfoViewModel));

            this.columnActualRows.Visible = isActualSpecified;
            this.columnActualExecutions.Visible = isActualSpecified;
            this.columnActualDataSize.Visible = isActualSpecified;
            this.columnActualRebinds.Visible = isActualSpecified;
           this.columnActualRewinds.Visible = isActualSpecified;
            
           // Compared before base.ShowInfo so the check reflects the source shown until now rather
           // than the one being bound.
           bool isSameTreeSource = this.treeList.DataSource == element.Data;
            
            base.ShowInfo(profilerResult, element, headerText);
            
            // Widths are refitted only for new data, so re-showing the same statement keeps any
            // widths the user has dragged.
            if (!isSameTreeSource)
                this.treeList.BestFitColumns();
        }

        /// <summary>
		/// Initializes tree list control.
		/// </summary>
		protected override void InitializeTreeList()
		{
			base.InitializeTreeList();

           
            // GetEntityImageIndex returns indexes mapped through the same ServiceManager image
            // service, so node images resolve against this list.
            this.treeList.SelectImageList = ServiceManager.Images.ImageList;
            
			// Create columns
			this.columnStatement = new TreeListColumn
			{
				Name = "Statement",
				Caption = MsSqlProfilerSR.StatementOrOperation
			};

			this.columnObject = new TreeListColumn
			{
				Name = "Object",
				Caption = MsSqlProfilerSR.Object
			};

			// Each column's Name is passed as e.Column.Name to
			// ProfilerUtils.ExecutionPlanCustomDrawCell, so renaming a column changes what that
			// method receives.
			this.columnCost = new TreeListColumn
			{
				Name = "EstCost",
				Caption = MsSqlProfilerSR.EstCost,
                ToolTip = MsSqlProfilerSR.EstimatedCost
			};

			this.columnActualRows = new TreeListColumn
			{
				Name = "ActualRows",
				Caption = MsSqlProfilerSR.ActualRows,
				ToolTip = MsSqlProfilerSR.ActualRows
			};

			this.columnEstRows = new TreeListColumn
			{
				Name = "EstRows",
				Caption = MsSqlProfilerSR.EstimatedRows,
				ToolTip = MsSqlProfilerSR.EstimatedRows
			};

			this.columnActualExecutions = new TreeListColumn
			{
				Name = "ActualExecutions",
				Caption = MsSqlProfilerSR.ActualExecutions,
				ToolTip = MsSqlProfilerSR.ActualExecutions
			};

			this.columnEstExecutions = new TreeListColumn
			{
				Name = "EstExecutions",
				Caption = MsSqlProfilerSR.EstimatedExecutions,
				ToolTip = MsSqlProfilerSR.EstimatedExecutions
			};

			this.columnCPU = new TreeListColumn
			{
				Name = "EstCPUCost",
				Caption = MsSqlProfilerSR.EstCPUCost,
                ToolTip = MsSqlProfilerSR.EstimateCPUCost
            };

			this.columnIO = new TreeListColumn
			{
				Name = "EstIOCost",
				Caption = MsSqlProfilerSR.EstIOCost,
                ToolTip = MsSqlProfilerSR.EstimatedIOCost
            };

			this.columnActualDataSize = new TreeListColumn
			{
				Name = "ActualDataSize",
				Caption = MsSqlProfilerSR.ActualDataSize,
				ToolTip = MsSqlProfilerSR.ActualDataSize
			};

			this.columnEstDataSize = new TreeListColumn
			{
				Name = "EstDataSize",
				Caption = MsSqlProfilerSR.EstimatedDataSize,
				ToolTip = MsSqlProfilerSR.EstimatedDataSize
			};

			this.columnParallel = new TreeListColumn
			{
				Name = "Parallel",
				Caption = MsSqlProfilerSR.Parallel,
				ToolTip = MsSqlProfilerSR.Parallel
			};

			this.columnOrdered = new TreeListColumn
			{
				Name = "Ordered",
				Caption = MsSqlProfilerSR.Ordered,
				ToolTip = MsSqlProfilerSR.Ordered
			};

			this.columnActualRebinds = new TreeListColumn
			{
				Name = "ActualRebinds",
				Caption = MsSqlProfilerSR.ActualRebinds,
				ToolTip = MsSqlProfilerSR.ActualRebinds
			};

			this.columnEstRebinds = new TreeListColumn
			{
				Name = "EstRebinds",
				Caption = MsSqlProfilerSR.EstimatedRebinds,
				ToolTip = MsSqlProfilerSR.EstimatedRebinds
			};

			this.columnActualRewinds = new TreeListColumn
			{
				Name = "ActualRewinds",
				Caption = MsSqlProfilerSR.ActualRewinds,
				ToolTip = MsSqlProfilerSR.ActualRewinds
			};

			this.columnEstRewinds = new TreeListColumn
			{
				Name = "EstRewinds",
				Caption = MsSqlProfilerSR.EstimatedRewinds,
				ToolTip = MsSqlProfilerSR.EstimatedRewinds
			};

			this.columnPartitioned = new TreeListColumn
			{
				Name = "Partitioned",
				Caption = MsSqlProfilerSR.Partitioned,
				ToolTip = MsSqlProfilerSR.Partitioned
			};

			// The field is columnOperator but the Name is EstTotalCost, and that Name is what
			// custom drawing receives for this column.
			this.columnOperator = new TreeListColumn
			{
				Name = "EstTotalCost",
				Caption = MsSqlProfilerSR.EstOperatorCost,
				ToolTip = MsSqlProfilerSR.EstimatedOperatorCost			
			};

			this.columnSubTree = new TreeListColumn
			{
				Name = "EstSubtreeCost",
				Caption = MsSqlProfilerSR.EstSubtreeCost,
				ToolTip = MsSqlProfilerSR.EstimatedTotalSubtreeCost
			};

			// Add columns to the tree list
			this.treeList.Columns.AddRange(new[] {
				this.columnStatement,
				this.columnObject,
				this.columnCost,
				this.columnActualRows,
				this.columnEstRows,
				this.columnActualExecutions,
				this.columnEstExecutions,
				this.columnCPU,
				this.columnIO,
				this.columnActualDataSize,
				this.columnEstDataSize,
				this.columnParallel,
				this.columnOrdered,
				this.columnActualRebinds,
				this.columnEstRebinds,
				this.columnActualRewinds,
				this.columnEstRewinds,
				this.columnPartitioned,
				this.columnOperator,
				this.columnSubTree
			});

			// Double columns print at least one decimal and extra decimals only when they are
			// nonzero, so 0.5 shows as 0.5 and 12.03125 shows as 12.03125.
			FormatDoubleColumn(columnCPU);
			FormatDoubleColumn(columnIO);
			FormatDoubleColumn(columnOperator);

			// The percent sign makes .NET formatting multiply by 100, so a stored 0.253 shows as
			// 25.3 %; the value is therefore expected as a fraction.
			this.columnSubTree.Format.FormatType = FormatType.Numeric;
			this.columnSubTree.Format.FormatString = "#0.0 %";

			FormatDoubleColumn(columnCost);

			// Integral columns group digits in threes with literal spaces, not the culture's group
			// separator, and the final 0 placeholder makes a zero value still print a digit.
			FormatIntegralColumn(columnActualRows);
			FormatIntegralColumn(columnEstRows);
			FormatIntegralColumn(columnActualExecutions);
			FormatIntegralColumn(columnEstExecutions);
			FormatIntegralColumn(columnActualDataSize);
			FormatIntegralColumn(columnEstDataSize);
			FormatIntegralColumn(columnActualRebinds);
			FormatIntegralColumn(columnActualRewinds);
			FormatIntegralColumn(columnEstRebinds);
			FormatIntegralColumn(columnEstRewinds);

			// Apply columns' settings
			for (int i = 0; i < this.treeList.Columns.Count; i++)
			{
				// VisibleIndex follows the AddRange order, and because moving is disabled below,
				// that order stays fixed on screen.
				TreeListColumn column = this.treeList.Columns[i];
				column.VisibleIndex = i;

				// disallow column to be moved
				column.OptionsColumn.AllowMove = false;

				// enables/disables sorting for a column
				column.OptionsColumn.AllowSort = false;

				// enables/disables resizing for a column
				column.OptionsColumn.AllowSize = true;
			}

			// Apply tree list settings

			// hide/shows column's headers
			this.treeList.OptionsView.ShowColumns = true;

			// The plan is read-only; MultiSelect lets several nodes be selected at once.
			this.treeList.OptionsBehavior.Editable = false;

			this.treeList.OptionsSelection.MultiSelect = true;

			this.treeList.OptionsBehavior.ResizeNodes = true;

			// Subscribed only after every column field is assigned, since the handler compares
			// against columnStatement and columnObject.
			this.treeList.CustomDrawNodeCell += this.treeList_CustomDrawNodeCell;
		}
        
		/// <summary>
		/// Returns the node's description for the base control and also updates the document
		/// window's selected object.
		/// </summary>
		protected override string GetEntityDescription(object entity)
		{
			// Null and statement-level rows get no description, and they leave the document's
			// selected object unchanged.
			if (entity == null || entity is StmtSimpleViewModel || entity is StmtInfoViewModel)
			{
				return null;
			}
            // Other entities become the selected object even when they are not a
            // BaseInfoViewModel, in which case the method still returns null below.
            profilerControl.Document.Window.SelectedObject = entity;

            BaseInfoViewModel vm = entity as BaseInfoViewModel;

		    if (vm == null)
		    {
		        return null;
		    }

		    return vm.Description;
		}

		/// <summary>
		/// Returns -1 for null or non-view-model entities; otherwise it maps the model's ImageIndex
		/// through the shared image service.
		/// </summary>
		protected override int GetEntityImageIndex(object entity)
		{
			if (entity == null)
			{
				return -1;
			}

			BaseInfoViewModel vm = entity as BaseInfoViewModel;

			if (vm == null)
			{
				return -1;
			}

			return ServiceManager.Images.GetImageIndex(vm.ImageIndex);
		}

		#endregion
        private void InitializeToolTipController()
        {
            toolTipController = new ToolTipController();
            // Clicking closes the tooltip, and it hides by itself after 1500 ms.
            toolTipController.CloseOnClick = DefaultBoolean.True;
            toolTipController.AutoPopDelay = 1500;
            toolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(toolTipController_GetActiveObjectInfo);
            treeList.ToolTipController = toolTipController;
        }

        /// <summary>
        /// Follows one of two paths: with no info yet, it hit-tests the mouse position and builds
        /// an empty-text info for data cells; with info already supplied by the tree list, it only
        /// finds the row behind a cell tooltip. In both cases the Statement and Object columns are
        /// excluded, and the title and icon are set only for rows that ProfilerUtils reports as
        /// resource consuming.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(Object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            BaseInfoViewModel viewModel = null;
            if (e.Info == null)
            {
                TreeListHitInfo info = treeList.CalcHitInfo(e.ControlMousePosition);
                // Only cells outside the Statement and Object columns qualify; headers and empty
                // space get no info.
                if (info.HitInfoType == HitInfoType.Cell &&
                    !Object.ReferenceEquals(info.Column, columnObject) &&
                    !Object.ReferenceEquals(info.Column, columnStatement))
                {
                    viewModel = treeList.GetDataRecordByNode(info.Node) as BaseInfoViewModel;
                    // The info is created even if the row is not a BaseInfoViewModel, so it may
                    // carry a null object and no warning.
                    e.Info = new ToolTipControlInfo(viewModel, String.Empty);
                }
            }
            else
            {
                // Any other kind of tooltip object leaves viewModel null, so the existing tooltip
                // is left unchanged.
                TreeListCellToolTipInfo tooltipInfo = e.Info.Object as TreeListCellToolTipInfo;
                if (tooltipInfo != null &&
                    !Object.ReferenceEquals(tooltipInfo.Column, columnObject) &&
                    !Object.ReferenceEquals(tooltipInfo.Column, columnStatement))
                    viewModel = treeList.GetDataRecordByNode(tooltipInfo.Node) as BaseInfoViewModel;
            }
            // The warning title and icon are applied to whichever info object was found or created
            // above.
            if (viewModel != null && ProfilerUtils.IsResourceConsumingOperation(viewModel))
            {
                e.Info.Title = MsSqlProfilerSR.ScanMore100Rows;
                e.Info.IconType = ToolTipIconType.Warning;
            }
        }
        
        private void FormatDoubleColumn(TreeListColumn column)
        {
            column.Format.FormatType = FormatType.Numeric;
            column.Format.FormatString = "###0.0##############";
        }

        private void FormatIntegralColumn(TreeListColumn column)
        {
            column.Format.FormatType = FormatType.Numeric;
            column.Format.FormatString = "### ### ### ### ### ### ### ### ##0";
        }

        private void treeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (ReferenceEquals(e.Column, this.columnStatement) || ReferenceEquals(e.Column, this.columnObject))
                return;

            // Passes the cell appearance, the column Name set in InitializeTreeList and the node's
            // row, so ProfilerUtils can style the cell per column.
            ProfilerUtils.ExecutionPlanCustomDrawCell(e.Appearance, e.Column.Name, (BaseInfoViewModel)this.treeList.GetDataRecordByNode(e.Node));
            
        }
	}
}
