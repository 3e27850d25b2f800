/*
 * A grid control that replaces the registrator for the view name "GridView" with its own. That
 * registrator wraps the paint style the base registrator would return in a decorator. The
 * decorator forwards every member to the wrapped style except CreateViewInfo, which always returns
 * a ProgressGridViewInfo. Painting, appearance and borders therefore stay as the look-and-feel
 * defines them, while layout and cell updates for these grid views use the custom view info.
 */
using System;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing.Animation;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.SytaTor.Controls {
    internal class ProgressGridControl : GridControl {
        #region Base class methods

        /// <summary>
        /// The base method is not called, so apart from the borders only this registrator is
        /// registered here.
        /// </summary>
        protected override void RegisterAvailableViewsCore(InfoCollection collection) {
            RegisterBorders(collection);
            collection.Add(new ProgressGridInfoRegistrator());
        }

        #endregion

        #region Nested class

        private class ProgressGridInfoRegistrator : GridInfoRegistrator {

            public override string ViewName {
                // Reports the same name as the standard grid view, so views created under
                // "GridView" come from this registrator.
                get { return "GridView"; }
            }

            public override ViewPaintStyle PaintStyleByLookAndFeel(UserLookAndFeel lookAndFeel, string name) {
                // The base result is cast with as; if it is not a GridPaintStyle, the decorator
                // wraps null and every forwarded member throws NullReferenceException.
                return new GridPaintStyleDecorator(base.PaintStyleByLookAndFeel(lookAndFeel, name) as GridPaintStyle);
            }
        }

        private class GridPaintStyleDecorator : GridPaintStyle {
            private readonly GridPaintStyle paintStyle;

            public GridPaintStyleDecorator(GridPaintStyle paintStyle) {
                this.paintStyle = paintStyle;
            }

            public override BaseViewInfo CreateViewInfo(DevExpress.XtraGrid.Views.Base.BaseView view) {
                // A view that is not a GridView reaches ProgressGridViewInfo as null.
                return new ProgressGridViewInfo((view as GridView));
            }

            public override bool CanUsePaintStyle {
                get { return paintStyle.CanUsePaintStyle; }
            }

            public override GridElementsPainter CreateElementsPainter(DevExpress.XtraGrid.Views.Base.BaseView view) {
                return paintStyle.CreateElementsPainter(view);
            }

            public override DevExpress.XtraGrid.Views.Base.BaseViewPainter CreatePainter(DevExpress.XtraGrid.Views.Base.BaseView view) {
                return paintStyle.CreatePainter(view);
            }

            /// <summary>
            /// The decorator owns the wrapped style and disposes it with itself.
            /// </summary>
            public override void Dispose() {
                paintStyle.Dispose();
            }

            public override bool Equals(object obj) {
                GridPaintStyleDecorator other = obj as GridPaintStyleDecorator;
                // Unwraps another decorator, so two decorators over equal styles compare equal; a
                // decorator also equals its bare inner style. GetHashCode returns the inner hash
                // to match.
                return paintStyle.Equals(other != null ? other.paintStyle : obj);
            }

            public override DevExpress.Utils.AppearanceDefaultInfo[] GetAppearanceDefaultInfo(DevExpress.XtraGrid.Views.Base.BaseView view) {
                return paintStyle.GetAppearanceDefaultInfo(view);
            }

            public override DevExpress.Utils.Drawing.BorderPainter GetBorderPainter(DevExpress.XtraGrid.Views.Base.BaseView view, DevExpress.XtraEditors.Controls.BorderStyles border) {
                return paintStyle.GetBorderPainter(view, border);
            }

            public override int GetHashCode() {
                return paintStyle.GetHashCode();
            }

            public override GroupDrawMode GetGroupDrawMode(DevExpress.XtraGrid.Views.Base.BaseView view) {
                return paintStyle.GetGroupDrawMode(view);
            }

            public override bool IsSkin {
                get { return paintStyle.IsSkin; }
            }

            public override string Name {
                get { return paintStyle.Name; }
            }

            public override string ToString() {
                return paintStyle.ToString();
            }

            public override void UpdateElementsLookAndFeel(DevExpress.XtraGrid.Views.Base.BaseView view) {
                paintStyle.UpdateElementsLookAndFeel(view);
            }
        }

        #endregion
    }
}
