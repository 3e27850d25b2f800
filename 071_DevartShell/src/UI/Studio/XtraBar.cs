/*
 * Wraps a DevExpress Bar as a tool-window command bar. The constructor builds a hidden bar docked
 * at the top, files it under a manager category named after its display name, and subscribes to
 * the bar's VisibleChanged event. Every bar item created for its commands is put in that category.
 * Visibility is handled in two directions. The Visible setter writes to the bar with the event
 * handler muted. Changes the bar raises on its own rerun ValidateVisibility, which turns the
 * Visible flag and the bar's content into Show, Hide or Remove.
 */
using System;
using System.Globalization;
using Devart.Shell.Studio.Services.CommandBars;
using Devart.Shell.UI;
using DevExpress.XtraBars;
using Devart.Shell.UI.XtraBars;

namespace Devart.Shell.UI.Studio
{
    internal sealed class XtraBar : CommandBar
    {
        private readonly DevExpress.XtraBars.BarManagerCategory barManagerCategory;
        /// <summary>
        /// Set only while the Visible setter changes the bar, so that change does not loop back
        /// through ValidateVisibilityOnVisibleChanged.
        /// </summary>
        private bool ignoreVisibleChanged;

        private readonly int labelOption;
        private readonly bool persist;
        private readonly DevExpress.XtraBars.Bar bar;

        public XtraBar(DevExpress.XtraBars.BarManager manager, string commandBarName, string displayName,
                       int labelOption, Guid moduleId, bool persist)
            : base(manager, CommandBarType.ToolWindow, commandBarName, displayName, moduleId)
        {
            this.labelOption = labelOption;
            this.persist = persist;

            // The bar starts with Visible false and stays hidden until something sets Visible.
            bar = new Devart.Shell.UI.XtraBars.DBar(null, commandBarName)
            {
                DockStyle = BarDockStyle.Top,
                Manager = manager,
                Text = displayName,
                Visible = false,
            };

            XtraBarsBar.VisibleChanged += ValidateVisibilityOnVisibleChanged;

            // Several bars with the same display name share one category instead of each adding a
            // duplicate to the manager.
            if (manager.Categories.IndexOf(displayName) < 0)
            {
                barManagerCategory = manager.Categories.Add(displayName);
            }
            else
            {
                barManagerCategory = manager.Categories[displayName];
            }
            // The base class field baseBar gets the same bar object that this class reads through
            // XtraBarsBar.
            baseBar = XtraBarsBar;
        }

        internal int ControlLabelOption
        {
            get { return labelOption; }
        }

        internal bool IsMenuOrToolbar
        {
            get { return persist; }
        }

        internal DevExpress.XtraBars.Bar XtraBarsBar
        {
            get { return bar; }
        }

        /// <summary>
        /// A visible bar becomes Show when CommandBarHelper.HasContent reports content and Hide
        /// when it does not. A bar whose Visible is false becomes Remove, whatever it contains.
        /// </summary>
        public static void ValidateVisibility(ICommandBar commandBar)
        {
            if (commandBar.Visible)
            {
                commandBar.Visibility = CommandBarHelper.HasContent(commandBar)
                                             ? Visibility.Show
                                             : Visibility.Hide;
            }
            else
            {
                commandBar.Visibility = Visibility.Remove;
            }
        }

        private void ValidateVisibilityOnVisibleChanged(object sender, EventArgs e)
        {
            if (!ignoreVisibleChanged)
            {
                ValidateVisibility(this);
            }
        }

        protected override Devart.Shell.UI.XtraBars.BarCommand CreateBarCommand(ICommand command, CommandBarControlType type,
                                                                              int labelOption)
        {
            Devart.Shell.UI.XtraBars.BarCommand result;

            // ComboBox and MenuButton both map to BarComboBox, and four types map to BarButton.
            // Any type not listed throws ArgumentException.
            switch (type)
            {
                case CommandBarControlType.ComboBox:
                case CommandBarControlType.MenuButton:
                    result = new BarComboBox(this, type, command, labelOption);
                    break;
                case CommandBarControlType.MRUComboBox:
                    result = new BarMruComboBox(this, command, labelOption);
                    break;
                case CommandBarControlType.Button:
                case CommandBarControlType.DropDownList:
                case CommandBarControlType.LabelOnly:
                case CommandBarControlType.Menu:
                    result = new BarButton(this, type, command, labelOption);
                    break;
                default:
                    throw new ArgumentException(string.Format(
                        CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
            }

            // The item is created here, and its category is set to this bar's category before the
            // command is returned.
            result.CreateBarItem().Category = barManagerCategory;
            return result;
        }

        protected override void FreeBarMemebers()
        {
            XtraBarsBar.ClearLinks();
        }

        public override void UpdateControls()
        {
            // Walks the links from last to first. The tag is cast with as, so a link whose item
            // tag is not a BarCommand passes null to UpdateCommandStatus.
            for (int i = XtraBarsBar.ItemLinks.Count - 1; i >= 0; i--)
            {
                UpdateCommandStatus(XtraBarsBar.ItemLinks[i].Item.Tag as Devart.Shell.UI.XtraBars.BarCommand);
            }
        }

        #region Properties

        public override string Name
        {
            get { return XtraBarsBar.BarName; }
        }

        public override string DisplayName
        {
            get { return XtraBarsBar.Text; }
        }

        public override bool Visible
        {
            get { return XtraBarsBar.Visible; }
            set
            {
                // Setting the current value does nothing, so no VisibleChanged event is raised and
                // no controls are refreshed.
                if (XtraBarsBar.Visible != value)
                {
                    ignoreVisibleChanged = true;
                    if (value == false)
                    {
                        // When hiding, the control states are refreshed before the bar goes
                        // invisible.
                        UpdateControls();
                    }
                    // The finally block clears the flag even if setting Visible throws, so later
                    // events are not ignored for good.
                    try
                    {
                        XtraBarsBar.Visible = value;
                    }
                    finally
                    {
                        ignoreVisibleChanged = false;
                    }
                }
            }
        }

        public override LinksInfo LinksPersistInfo
        {
            get { return XtraBarsBar.LinksPersistInfo; }
        }

        public override DevExpress.XtraBars.BarItemLinkCollection BarLinks
        {
            get { return XtraBarsBar.ItemLinks; }
        }

        #endregion
    }
}
