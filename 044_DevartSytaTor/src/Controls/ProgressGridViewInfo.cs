/*
 * Grid view info for the progress grid with three changes to the standard behaviour. Its real
 * height leaves out the empty-rows area. A cell is refreshed only when its value reference
 * changes, and its editor view info and animation are dropped when it is. Picture animations whose
 * row image no longer matches the shown image are stopped and removed.
 */
using System;
using System.Drawing;
using DevExpress.Utils.Drawing.Animation;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.SytaTor.Controls {
    public class ProgressGridViewInfo : GridViewInfo {

        public ProgressGridViewInfo(GridView gridView)
            : base(gridView) {

        }

        /// <summary>
        /// Lays out the rows in viewRect and subtracts the empty-rows area: for a 300-high rect
        /// with 120 of it empty rows, the result is 180. The flag is restored and the calculation
        /// ended even if Calc throws.
        /// </summary>
        public override int CalcRealViewHeight(Rectangle viewRect) {
            int newViewRectHeight = viewRect.Height;
            bool oldAllowUpdateDetails = AllowUpdateDetails;
            AllowUpdateDetails = false;
            StartRealHeightCalculate();
            try {
                Calc(null, viewRect);
                if(!ViewRects.EmptyRows.IsEmpty) newViewRectHeight -= ViewRects.EmptyRows.Height;
            }
            finally {
                AllowUpdateDetails = oldAllowUpdateDetails;
                EndRealHeightCalculate();
            }
            return newViewRectHeight;
        }

        protected override void UpdateRowCells(GridDataRowInfo ri, bool forPrinting) {
            for(int iCell = 0; iCell < ri.Cells.Count; iCell++) {
                GridCellInfo cell = ri.Cells[iCell];
                if(cell.ColumnInfo.Type == GridColumnInfoType.Column) {
                    object value = View.GetRowCellValue(ri.RowHandle, cell.Column);
                    // Compares references, so separately boxed equal values count as changed,
                    // while an unchanged Image object keeps the cell and its running animation.
                    if(!ReferenceEquals(cell.CellValue, value)) {
                        cell.CellValue = value;
                        cell.State = DevExpress.XtraGrid.Views.Base.GridRowCellState.Default;
                        if(!forPrinting) {
                            if(cell.ViewInfo is IAnimatedItem) {
                                // The animation is removed before the view info is dropped, so the
                                // animator does not keep the old cell's animation.
                                XtraAnimator.RemoveObject(this, new GridCellId(View, cell));
                            }
                            cell.ViewInfo = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base is not called. The scan covers all current animations, not only this view's,
        /// and queues picture-edit ones whose row image differs from the image they display.
        /// </summary>
        protected override void RemoveInvisibleItems() {
            foreach(BaseAnimationInfo info in XtraAnimator.Current.Animations) {
                EditorAnimationInfo editorInfo = info as EditorAnimationInfo;
                if(editorInfo != null) {
                    PictureEditViewInfo pictureEditInfo = editorInfo.ViewInfo as PictureEditViewInfo;
                    if(pictureEditInfo != null) {
                        GridCellId gridCellId = editorInfo.AnimationId as GridCellId;
                        // Every animated cell's row must be a ProgressItemViewModel, or the cast
                        // throws InvalidCastException.
                        if(gridCellId != null && ((ProgressItemViewModel)gridCellId.Row).Image != pictureEditInfo.Image)
                            this.RemoveItems.Add(info.AnimationId);
                    }
                }
            }
            // Drains the queue from the front, stopping each item before removing it from the
            // animator.
            while(RemoveItems.Count > 0) {
                IAnimatedItem animatedItem = RemoveItems[0] as IAnimatedItem;
                if(animatedItem != null) animatedItem.OnStop();
                XtraAnimator.RemoveObject(this, RemoveItems[0]);
                RemoveItems.RemoveAt(0);
            }
        }
    }
}
