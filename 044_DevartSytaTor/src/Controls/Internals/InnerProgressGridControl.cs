/*
 * Replaces the view-info type of the grid's GridView but keeps the look-and-feel painting as it
 * is. RegisterAvailableViewsCore adds a registrator whose paint style wraps the style the standard
 * registrator would pick. That wrapper forwards every member except CreateViewInfo, which builds a
 * ProgressGridViewInfo. Before the data source changes, the control clears the animation items of
 * each view that uses that view info.
 */
using Devart.SytaTor.Controls;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.SytaTor.Controls.Internals
{
    internal class InnerProgressGridControl : GridControl
    {
        /// <summary>
        /// The base method isn't called, so the collection holds only what RegisterBorders adds and
        /// the single "GridView" registrator added below.
        /// </summary>
        protected override void RegisterAvailableViewsCore(InfoCollection collection)
        {
            RegisterBorders(collection);
            collection.Add(new ProgressGridInfoRegistrator());
        }

        protected override void OnDataSourceChanging()
        {
            // Animation items are cleared before base.OnDataSourceChanging runs; views whose view
            // info is of any other type are skipped.
            for (int i = 0; i < ViewCollection.Count; i++)
            {
                if (ViewCollection[i].ViewInfo is ProgressGridViewInfo viewInfo)
                {
                    viewInfo.RemoveAnimationItems();
                }
            }
            base.OnDataSourceChanging();
        }

        #region Class

        /// <summary>
        /// Because it registers under the name "GridView", views of that name get their paint
        /// style, and through it their view info, from here.
        /// </summary>
        private class ProgressGridInfoRegistrator : GridInfoRegistrator
        {
            public override string ViewName => "GridView";
            public override ViewPaintStyle PaintStyleByLookAndFeel(UserLookAndFeel lf, string rName)
            {
                // Builds the style the base registrator would choose for this look and feel and
                // name, then wraps it, so painting still follows the current skin or style while
                // only the view info changes.
                return new ProgressGridPaintStyle(base.PaintStyleByLookAndFeel(lf, rName) as GridPaintStyle);
            }
        }

        private class ProgressGridPaintStyle : GridPaintStyle
        {
            /// <summary>
            /// The wrapped style: every member except CreateViewInfo forwards to it, and disposing
            /// the wrapper disposes it too.
            /// </summary>
            private readonly GridPaintStyle _paintStyle;

            public ProgressGridPaintStyle(GridPaintStyle gridPaintStyle)
            {
                _paintStyle = gridPaintStyle;
            }

            /// <summary>
            /// This is the one member that isn't forwarded; the cast assumes every view passed in
            /// is a GridView.
            /// </summary>
            public override BaseViewInfo CreateViewInfo(BaseView view)
            {
                return new ProgressGridViewInfo((GridView)view);
            }

            public override bool CanUsePaintStyle
            {
                get
                {
                    return _paintStyle.CanUsePaintStyle;
                }
            }

            public override GridElementsPainter CreateElementsPainter(BaseView view)
            {
                return _paintStyle.CreateElementsPainter(view);
            }

            public override BaseViewPainter CreatePainter(BaseView view)
            {
                return _paintStyle.CreatePainter(view);
            }

            public override void Dispose()
            {
                _paintStyle.Dispose();
            }

            /// <summary>
            /// Equality and hash code both come from the wrapped style, so Equals and GetHashCode
            /// stay consistent with each other.
            /// </summary>
            public override bool Equals(object obj)
            {
                return _paintStyle.Equals(obj);
            }

            public override AppearanceDefaultInfo[] GetAppearanceDefaultInfo(BaseView view)
            {
                return _paintStyle.GetAppearanceDefaultInfo(view);
            }

            public override BorderPainter GetBorderPainter(BaseView view, BorderStyles border)
            {
                return _paintStyle.GetBorderPainter(view, border);
            }

            public override int GetHashCode()
            {
                return _paintStyle.GetHashCode();
            }

            public override GroupDrawMode GetGroupDrawMode(BaseView view)
            {
                return _paintStyle.GetGroupDrawMode(view);
            }

            public override bool IsSkin
            {
                get
                {
                    return _paintStyle.IsSkin;
                }
            }

            public override string Name
            {
                get
                {
                    return _paintStyle.Name;
                }
            }

            public override string ToString()
            {
                return _paintStyle.ToString();
            }

            public override void UpdateElementsLookAndFeel(BaseView view)
            {
                _paintStyle.UpdateElementsLookAndFeel(view);
            }
        }

        #endregion
    }
}
