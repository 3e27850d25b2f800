/*
 * Extends the DevExpress grid view info with extra handling of cell animations and of row heights.
 * ClearAnimation and RemoveInvisibleItems scan the global animator for picture-editor animations
 * whose cell row is a ProgressItemViewModel. They queue the matching animation ids in the
 * inherited RemoveItems list, then drain that list, stopping and removing each one. UpdateRowCells
 * refreshes changed cell values and drops their editor view info and animation. CalcRealViewHeight
 * measures the height the rows really use.
 */
using System.Drawing;
using DevExpress.Utils.Drawing.Animation;
using DevExpress.XtraEditors.ViewInfo;
using Devart.SytaTor.Controls;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.SytaTor.UI
{
    internal class HugeGridViewInfo : GridViewInfo
    {
        public HugeGridViewInfo(GridView view)
            : base(view)
        {
        }

        /// <summary>
        /// Stops every picture-editor animation that runs on a ProgressItemViewModel row. Ids are
        /// only collected during the loop and removed afterwards, so the animation collection is
        /// not changed while it is being enumerated.
        /// </summary>
        public void ClearAnimation()
        {
            foreach (BaseAnimationInfo animation in XtraAnimator.Current.Animations)
            {
                var editorAnimationInfo = animation as EditorAnimationInfo;

                if (editorAnimationInfo?.ViewInfo is PictureEditViewInfo)
                {
                    var cellId = editorAnimationInfo.AnimationId as GridCellId;

                    if (cellId?.Row is ProgressItemViewModel)
                    {
                        RemoveItems.Add(animation.AnimationId);
                    }
                }
            }

            // Drains the queue from the front. An id that is itself an IAnimatedItem is told to
            // stop before the animator drops it.
            while (RemoveItems.Count > 0)
            {
                var item = RemoveItems[0];
                if (item is IAnimatedItem animatedItem)
                {
                    animatedItem.OnStop();
                }

                XtraAnimator.RemoveObject(this, RemoveItems[0]);
                RemoveItems.RemoveAt(0);
            }
        }

        /// <summary>
        /// Runs a full layout pass into bounds with no graphics and without updating details, then
        /// subtracts the blank area below the last row. For example, bounds 400 high with an
        /// empty-rows rectangle 120 high gives 280.
        /// </summary>
        public override int CalcRealViewHeight(Rectangle bounds, bool useCachedMultiLineHeightInfo)
        {
            var height = bounds.Height;

            var oldAllowUpdateDetails = AllowUpdateDetails;
            AllowUpdateDetails = false;
            StartRealHeightCalculate();
            try
            {
                Calc(null, bounds);

                if (!ViewRects.EmptyRows.IsEmpty)
                    height -= ViewRects.EmptyRows.Height;
            }
            finally
            {
                // Restored in finally, so a failing Calc cannot leave detail updates switched off
                // or the real-height calculation mode still open.
                AllowUpdateDetails = oldAllowUpdateDetails;
                EndRealHeightCalculate();
            }

            return height;
        }

        /// <summary>
        /// Replaces the base logic, updating only data cells whose fetched value differs from the
        /// stored one.
        /// </summary>
        protected override void UpdateRowCells(GridDataRowInfo row, RowDataDirtyKind kind, bool storeRecalcInfo = true)
        {
            for (var i = 0; i < row.Cells.Count; i++)
            {
                var cellInfo = row.Cells[i];

                if (cellInfo.ColumnInfo.Type == GridColumnInfoType.Cell)
                {
                    var cellValue = View.GetRowCellValue(row.RowHandle, cellInfo.Column);
                    if (cellInfo.CellValue != cellValue)
                    {
                        cellInfo.CellValue = cellValue;
                        // The cell's state is reset whenever its value changes, whatever the dirty
                        // kind.
                        cellInfo.State = 0;

                        // KeepStateUpdateValues keeps the existing view info and animation. Any
                        // other kind stops the cell's animation and discards its view info.
                        if (kind != RowDataDirtyKind.KeepStateUpdateValues)
                        {
                            if (cellInfo.ViewInfo is IAnimatedItem)
                            {
                                XtraAnimator.RemoveObject(this, new GridCellId(View, cellInfo));
                            }

                            cellInfo.ViewInfo = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes only stale progress animations, meaning those whose row image no longer matches
        /// the image held by the animating view info. Matching animations keep running.
        /// </summary>
        protected override void RemoveInvisibleItems()
        {
            foreach (BaseAnimationInfo animation in XtraAnimator.Current.Animations)
            {
                var editorAnimationInfo = animation as EditorAnimationInfo;

                if (editorAnimationInfo != null)
                {
                    var viewInfo = editorAnimationInfo.ViewInfo as PictureEditViewInfo;

                    if (viewInfo != null)
                    {
                        var cellId = editorAnimationInfo.AnimationId as GridCellId;

                        if (cellId?.Row is ProgressItemViewModel progressItem && progressItem.Image != viewInfo.Image)
                        {
                            RemoveItems.Add(animation.AnimationId);
                        }
                    }
                }
            }

            while (RemoveItems.Count > 0)
            {
                var item = RemoveItems[0];
                if (item is IAnimatedItem animatedItem)
                {
                    animatedItem.OnStop();
                }

                XtraAnimator.RemoveObject(this, RemoveItems[0]);
                RemoveItems.RemoveAt(0);
            }
        }
    }
}
