/*
 * Stops progress-row animations in a grid and refreshes its cells. The grid control registers a
 * registrator that gives its grid views a ProgressGridViewInfo, and before its data source changes
 * it asks each such view info to stop its progress animations. StopProgressAnimations scans the
 * global animator for picture-edit animations on cells of ProgressItemViewModel rows, queues their
 * ids in the base RemoveItems list, then drains that list. UpdateRowCells copies changed column
 * values into cells and, outside animation painting, drops each changed cell's editor view info
 * together with its animation. CalcRealViewHeight runs a layout pass and subtracts the empty-rows
 * area.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Animation;
using DevExpress.Utils.Drawing.Animation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.Windows.Forms.XtraGrid;
using Devart.Windows.Forms.XtraGrid.Registrator;

namespace Devart.SytaTor.Controls
{
    internal class DGridControlPauseNotSupported : DGridControl
    {
        protected override void RegisterAvailableViewsCore(InfoCollection collection)
        {
            RegisterBorders(collection);
            // The custom registrator makes CreateViewInfo return ProgressGridViewInfo, which
            // OnDataSourceChanging relies on to find animations to stop.
            collection.Add(new ProgressGridInfoRegistrator());
        }

        protected override void OnDataSourceChanging()
        {
            // Count is read through the CollectionBase cast; views whose info is not a
            // ProgressGridViewInfo are skipped below.
            for (int i = 0; i < ((System.Collections.CollectionBase)ViewCollection).Count; i++)
            {
                var viewInfo = ViewCollection[i].GetViewInfo() as ProgressGridViewInfo;
                if (viewInfo != null)
                {
                    viewInfo.StopProgressAnimations();
                }
            }

            // Animations are stopped before the base class handles the data source change.
            base.OnDataSourceChanging();
        }

        private class ProgressGridInfoRegistrator : DGridInfoRegistrator
        {
            public ProgressGridInfoRegistrator()
            {
            }

            public override BaseViewInfo CreateViewInfo(BaseView view)
            {
                return new ProgressGridViewInfo((GridView)view);
            }
        }
    }
    /// <summary>
    /// Custom GridViewInfo with fixed stop animation on pause events
    /// </summary>
    internal class ProgressGridViewInfo : GridViewInfo
    {
        public ProgressGridViewInfo(GridView view)
            : base(view)
        {
        }

        public void StopProgressAnimations()
        {
            // Matching ids are only collected here, so the Animations collection is not changed
            // while it is being enumerated; removal happens in the loop below.
            foreach (BaseAnimationInfo animation in XtraAnimator.Current.Animations)
            {
                var picAnimation = animation as EditorAnimationInfo;
                if (picAnimation != null && picAnimation.ViewInfo is PictureEditViewInfo)
                {
                    var cell = picAnimation.AnimationId as GridCellId;
                    if (cell != null && cell.Row is ProgressItemViewModel)
                    {
                        base.RemoveItems.Add(animation.AnimationId);
                    }
                }
            }
            // Drains the queue from the front: OnStop is called only for items implementing
            // IAnimatedItem, but every queued id is removed from the animator.
            while (base.RemoveItems.Count > 0)
            {
                var animatedItem = base.RemoveItems[0] as IAnimatedItem;
                if (animatedItem != null)
                {
                    animatedItem.OnStop();
                }
                XtraAnimator.RemoveObject(this, base.RemoveItems[0]);
                base.RemoveItems.RemoveAt(0);
            }
        }

        public override int CalcRealViewHeight(System.Drawing.Rectangle viewRect, bool includeLines)
        {
            // Starts from the full rectangle height; for example a 400-pixel view whose empty-rows
            // area is 120 pixels high yields 280.
            int result = viewRect.Height;
            var allowUpdateDetails = AllowUpdateDetails;
            // Detail updates are suppressed during the measuring pass, and the saved value is
            // restored in finally even if Calc throws.
            AllowUpdateDetails = false;

            StartRealHeightCalculate();
            try
            {
                // A null Graphics is passed, so this pass only lays out the view so that ViewRects
                // can be read.
                this.Calc((System.Drawing.Graphics)null, viewRect);
                if (!base.ViewRects.EmptyRows.IsEmpty)
                {
                    result -= base.ViewRects.EmptyRows.Height;
                }
            }
            finally
            {
                AllowUpdateDetails = allowUpdateDetails;
                EndRealHeightCalculate();
            }
            return result;
        }

        /// <summary>
        /// Does not call the base method; only cells of Column type are refreshed, and cells whose
        /// value is unchanged keep their view info.
        /// </summary>
        protected override void UpdateRowCells(GridDataRowInfo row, RowDataDirtyKind forceUpdate, bool containerCalc = true)
        {
            for (int i = 0; i < row.Cells.Count; i++)
            {
                GridCellInfo cell = row.Cells[i];
                if (cell.ColumnInfo.Type == GridColumnInfoType.Column)
                {
                    object value = View.GetRowCellValue(row.RowHandle, cell.Column);
                    if (cell.CellValue != value)
                    {
                        cell.CellValue = value;
                        cell.State = GridRowCellState.Dirty;
                        // During PaintAnimatedItem the view info is kept so the running animation
                        // survives; otherwise the cell's animation, keyed by its GridCellId, is
                        // removed and the view info is cleared.
                        if (forceUpdate != RowDataDirtyKind.PaintAnimatedItem)
                        {
                            if (cell.ViewInfo is IAnimatedItem)
                            {
                                XtraAnimator.RemoveObject(this, new GridCellId(this.View, cell));
                            }
                            cell.ViewInfo = null;
                        }
                    }
                }
            }
        }
    }
}
