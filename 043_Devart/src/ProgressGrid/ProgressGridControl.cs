/*
 * Extends the grid control so that every grid view is built with a ProgressGridViewInfo, while
 * drawing stays exactly as the current look and feel provides. The registrator wraps the
 * look-and-feel paint style in a decorator that overrides only view-info creation and forwards
 * everything else. The control also clears each view's animation items before the data source is
 * replaced.
 */
using Devart.SytaTor.Controls;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;

namespace ProgressGrid
{
    internal class ProgressGridControl : GridControl
    {
        /// <summary>
        /// The base implementation is not called, so only the border styles and the progress
        /// registrator are available.
        /// </summary>
        protected override void RegisterAvailableViewsCore(InfoCollection collection)
        {
            RegisterBorders(collection);
            collection.Add(new ProgressGridInfoRegistrator());
        }

        protected override void OnDataSourceChanging()
        {
            // Views whose ViewInfo is not a ProgressGridViewInfo are skipped. This runs before the
            // base call, so animations are already removed when the base class handles the new
            // source.
            for (int i = 0; i < ViewCollection.Count; i++)
            {
                ProgressGridViewInfo progressGridViewInfo = ViewCollection[i].ViewInfo as
                    ProgressGridViewInfo;
                if (progressGridViewInfo != null)
                    progressGridViewInfo.RemoveAnimationItems();
            }
            base.OnDataSourceChanging();
        }

        private class ProgressGridInfoRegistrator : GridInfoRegistrator
        {
            public ProgressGridInfoRegistrator()
            {
            }

            /// <summary>
            /// Registering under the standard grid view name makes this registrator the one that
            /// serves plain grid views.
            /// </summary>
            public override string ViewName => "GridView";

            public override ViewPaintStyle PaintStyleByLookAndFeel(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel, string name)
            {
                // Wraps whatever style the base registrator picks for this look and feel, so skins
                // keep working.
                return new ProgressGridPaintStyle(base.PaintStyleByLookAndFeel(lookAndFeel, name) as GridPaintStyle);
            }
        }

        /// <summary>
        /// Decorator that substitutes its own view info and delegates every other member to the
        /// wrapped style.
        /// </summary>
        private class ProgressGridPaintStyle : GridPaintStyle
        {
            private readonly GridPaintStyle innerStyle;
            public ProgressGridPaintStyle(GridPaintStyle innerStyle)
            {
                this.innerStyle = innerStyle;
            }

            public override BaseViewInfo CreateViewInfo(DevExpress.XtraGrid.Views.Base.BaseView view)
            {
                // Views reaching here must be GridView instances; any other view makes the cast
                // throw.
                return new ProgressGridViewInfo((GridView)view);
            }

            public override bool CanUsePaintStyle => this.innerStyle.CanUsePaintStyle;

            public override DevExpress.XtraGrid.Views.Grid.Drawing.GridElementsPainter CreateElementsPainter(DevExpress.XtraGrid.Views.Base.BaseView view)
            {
                return innerStyle.CreateElementsPainter(view);
            }

            public override DevExpress.XtraGrid.Views.Base.BaseViewPainter CreatePainter(DevExpress.XtraGrid.Views.Base.BaseView view)
            {
                return this.innerStyle.CreatePainter(view);
            }

            public override void Dispose()
            {
                // The wrapper owns the inner style and disposes it with itself.
                this.innerStyle.Dispose();
            }

            public override bool Equals(object obj)
            {
                ProgressGridPaintStyle other = obj as ProgressGridPaintStyle;
                // Unwraps another wrapper before comparing, so two wrappers around equal styles
                // are equal, and a wrapper also equals its bare inner style.
                return this.innerStyle.Equals(other != null ? other.innerStyle : obj);
            }

            public override DevExpress.Utils.AppearanceDefaultInfo[] GetAppearanceDefaultInfo(DevExpress.XtraGrid.Views.Base.BaseView view)
            {
                return this.innerStyle.GetAppearanceDefaultInfo(view);
            }

            public override DevExpress.Utils.Drawing.BorderPainter GetBorderPainter(DevExpress.XtraGrid.Views.Base.BaseView view, DevExpress.XtraEditors.Controls.BorderStyles border)
            {
                return this.innerStyle.GetBorderPainter(view, border);
            }

            public override int GetHashCode()
            {
                // Hashes the inner style so hashing agrees with Equals.
                return this.innerStyle.GetHashCode();
            }

            public override DevExpress.XtraGrid.Views.Grid.GroupDrawMode GetGroupDrawMode(DevExpress.XtraGrid.Views.Base.BaseView view)
            {
                return innerStyle.GetGroupDrawMode(view);
            }

            public override bool IsSkin => this.innerStyle.IsSkin;

            public override string Name => this.innerStyle.Name;

            public override string ToString()
            {
                return this.innerStyle.ToString();
            }

            public override void UpdateElementsLookAndFeel(DevExpress.XtraGrid.Views.Base.BaseView view)
            {
                this.innerStyle.UpdateElementsLookAndFeel(view);
            }
        }
    }
}
