/*
 * Builds the manager's main menu bar. It creates a DBar docked at the top, locks it against
 * customization, closing and dragging, and then registers it as the BarManager's MainMenu. Only
 * buttons and drop-down lists can be placed on it. FreeBarMemebers clears its links and detaches
 * it from the manager.
 */
using System;
using Devart.Shell.Studio.Services.CommandBars;
using DevExpress.XtraBars;
using Devart.Shell.UI.XtraBars;
using System.Globalization;

namespace Devart.Shell.UI.Studio
{
    internal class XtraMainMenu : CommandBar 
    {
        public XtraMainMenu(DevExpress.XtraBars.BarManager manager, string commandBarName, string displayName,
                          Guid moduleId)
            : base(manager, CommandBarType.ToolBar, commandBarName, displayName, moduleId)
        {
            // BarItemHorzIndent, DockRow 0 and DockCol 0 put the bar in the first dock row and
            // column of the top edge.
            var bar = new DBar
            {
                BarName = commandBarName,
                Text = displayName,
                BarItemHorzIndent = 7,
                DockCol = 0,
                DockRow = 0,
                DockStyle = BarDockStyle.Top
            };
            // These options stop the user from customizing, closing or dragging the menu.
            // MultiLine and UseWholeRow let it wrap across the full row.
            bar.OptionsBar.AllowQuickCustomization = false;
            bar.OptionsBar.DisableClose = true;
            bar.OptionsBar.DisableCustomization = true;
            bar.OptionsBar.DrawDragBorder = false;
            bar.OptionsBar.Hidden = true;
            bar.OptionsBar.MultiLine = true;
            bar.OptionsBar.UseWholeRow = true;
            // The bar is added to the manager's Bars before it is assigned as MainMenu.
            manager.Bars.Add(bar);
            manager.MainMenu = bar;
            baseBar = bar;
        }

        public override bool Visible
        {
            get { return ((DevExpress.XtraBars.Bar) baseBar).Visible; }
            set { ((DevExpress.XtraBars.Bar) baseBar).Visible = value; }
        }

        public override DevExpress.XtraBars.LinksInfo LinksPersistInfo
        {
            get { return ((DevExpress.XtraBars.Bar) baseBar).LinksPersistInfo; }
        }

        public override DevExpress.XtraBars.BarItemLinkCollection BarLinks
        {
            get { return ((DevExpress.XtraBars.Bar) baseBar).ItemLinks; }
        }

        protected override Devart.Shell.UI.XtraBars.BarCommand CreateBarCommand(ICommand command,
                                                                              CommandBarControlType type, int labelOption)
        {
            Devart.Shell.UI.XtraBars.BarCommand result = null;

            // Unlike XtraBar, items created here get no category, and any type other than Button
            // or DropDownList throws ArgumentException.
            switch (type)
            {
                case CommandBarControlType.Button:
                    result = new BarButton(this, type, command, labelOption);
                    break;
                case CommandBarControlType.DropDownList:
                    result = new Devart.Shell.UI.XtraBars.BarListItem(this, type, command, labelOption);
                    break;
                default:
                    throw new ArgumentException(string.Format(
                        CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
            }

            return result;
        }

        protected override void FreeBarMemebers()
        {
            ((DevExpress.XtraBars.Bar) baseBar).ClearLinks();
            // Clearing MainMenu after the links are removed leaves the manager with no main menu.
            BarManager.MainMenu = (DevExpress.XtraBars.Bar) null;
        }
    }
}
