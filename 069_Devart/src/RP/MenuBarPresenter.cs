/*
 * Creates the application's main menu bar in a DevExpress BarManager and owns it. The constructor
 * builds a top-docked, full-row bar with closing and customization disabled. It registers the bar
 * as the manager's MainMenu and keeps it as the presenter's control. The bar accepts only buttons
 * and popups. InternalClear removes its links and unregisters it as the main menu.
 */
using System;

using System.Drawing;

using Devart.Shell.Common.Utils;

using DevExpress.XtraBars;

using Devart.Shell;
using Devart.Shell.UI.XtraBars;

namespace RP {
    /// <summary>
    /// Presents a menu bar on a toolbar manager.
    /// </summary>
    internal sealed class MenuBarPresenter : BarPresenter {
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuBarPresenter"/> class.
        /// </summary>
        /// <param name="manager">Toolbar manager instance.</param>
        /// <param name="barName">Toolbar name.</param>
        /// <param name="barText">Toolbar text.</param>
        /// <param name="id">Toolbar identifier.</param>
        public MenuBarPresenter(BarManager manager, string barName, string barText, Guid id) : base(manager, CommandBarType.MenuBar, barName, barText, id) {
            DBar bar = new DBar();
            bar.BarName = barName;
            bar.Text = barText;
            bar.BarItemHorzIndent = 7;
            bar.DockCol = 0;
            bar.DockRow = 0;
            bar.DockStyle = BarDockStyle.Top;
            bar.OptionsBar.AllowQuickCustomization = false;
            bar.OptionsBar.DisableClose = true;
            bar.OptionsBar.DisableCustomization = true;
            bar.OptionsBar.DrawDragBorder = false;
            bar.OptionsBar.Hidden = true;
            bar.OptionsBar.MultiLine = true;
            bar.OptionsBar.UseWholeRow = true;

            // Replaces the manager's default glyph size with its WinUtils.Scale result, starting
            // from whatever value the manager holds when this constructor runs.
            manager.Controller.PropertiesBar.DefaultGlyphSize =
                new Size(WinUtils.Scale(manager.Controller.PropertiesBar.DefaultGlyphSize.Width),
                         WinUtils.Scale(manager.Controller.PropertiesBar.DefaultGlyphSize.Height));

            manager.Bars.Add(bar);
            // Makes this bar the manager's main menu; InternalClear sets MainMenu back to null.
            manager.MainMenu = bar;

            // control holds the Bar, which Visible, GetLinksInfo, GetLinks and InternalClear cast
            // back to Bar.
            control = bar;
        }

        public override bool Visible { get { return ((Bar)control).Visible; } set { ((Bar)control).Visible = value; } }

        public override LinksInfo GetLinksInfo() { return ((Bar)control).LinksPersistInfo; }

        public override BarItemLinkCollection GetLinks() { return ((Bar)control).ItemLinks; }

        /// <summary>
        /// Only Button and Popup are accepted, and any other type throws ArgumentException naming
        /// it; popups here are plain PopupPresenter items, while PopupMenuPresenter creates
        /// NestedPopupPresenter for them.
        /// </summary>
        protected override PresentationItem CreateBarItem(ICommand command, CommandBarControlType type, int position) {
            PresentationItem item;
            switch (type) {
                case CommandBarControlType.Button:
                    item = new BarButtonPresenter(this, type, command, position);
                    break;
                case CommandBarControlType.Popup:
                    item = new PopupPresenter(this, type, command, position);
                    break;
                default:
                    throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
            }

            return item;
        }

        protected override void InternalClear() {
            ((Bar)control).ClearLinks();
            barManager.MainMenu = null;
        }
    }
}
