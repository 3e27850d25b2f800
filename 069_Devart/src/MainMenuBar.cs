using System;
using DevExpress.XtraBars;
using Devart.Shell;

/// <summary>
/// Represents a toolbar that is an application main menu bar.
/// </summary>
internal sealed class MainMenuBar : CommandBarBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MainMenuBar"/> class.
    /// </summary>
    /// <param name="barManager">The DevExpress BarManager instance of application shell.</param>
    /// <param name="name">The name that identifies this toolbar.</param>
    /// <param name="caption">The caption of this toolbar.</param>
    /// <param name="packageGuid">GUID of the package, that created the context bar.</param>
    public MainMenuBar(BarManager barManager, string name, string caption, Guid packageGuid)
        : base(barManager, CommandBarType.Menu, name, caption, packageGuid)
    {
        // The bar is registered with the manager only after all options are set, then made the
        // manager's main menu.
        Bar bar = new Bar();
        bar.BarName = name;
        bar.Text = caption;
        bar.BarItemHorzIndent = 7;
        bar.DockCol = 0;
        bar.DockRow = 0;
        bar.DockStyle = BarDockStyle.Top;
        // Customization, closing and drag borders are disabled so the user cannot rearrange or
        // remove the main menu.
        bar.OptionsBar.AllowQuickCustomization = false;
        bar.OptionsBar.DisableClose = true;
        bar.OptionsBar.DisableCustomization = true;
        bar.OptionsBar.DrawDragBorder = false;
        bar.OptionsBar.Hidden = true;
        // MultiLine with UseWholeRow lets menu items wrap onto extra rows when the window is
        // narrower than the menu.
        bar.OptionsBar.MultiLine = true;
        bar.OptionsBar.UseWholeRow = true;

        barManager.Bars.Add(bar);
        barManager.MainMenu = bar;

        this.@interface = bar;
    }

    #region IBar members

    /// <inheritdoc/>
    public override bool IsVisible()
    {
        return ((Bar)this.@interface).Visible;
    }

    /// <inheritdoc/>
    public override void SetVisible(bool value)
    {
        ((Bar) this.@interface).Visible = value;
    }

    /// <inheritdoc/>
    public override LinksInfo PersistedLinks()
    {
        return ((Bar) this.@interface).LinksPersistInfo;
    }

    /// <inheritdoc/>
    public override BarItemLinkCollection Links()
    {
        return ((Bar) this.@interface).ItemLinks;
    }

    #endregion

    protected override CommandControl CreateControl(ICommand command, CommandBarControlType controlType, int id)
    {
        CommandControl control;

        // Only top-level menus and popups are allowed on the main menu; every other control type
        // throws.
        switch (controlType)
        {
            case CommandBarControlType.Button:
                control = new CommandBarButtonControl(this, controlType, command, id);
                break;
            case CommandBarControlType.Popup:
                control = new PopupControl(this, controlType, command, id);
                break;
            default:
                throw new ArgumentException(string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    "Controls of type '{0}' are not supported.", controlType.ToString()));
        }

        return control;
    }

    /// <summary>
    /// Clears the contents of this object.
    /// </summary>
    protected override void ClearLinks2()
    {
        ((Bar)this.@interface).ClearLinks();
        // The manager's main-menu reference is cleared after the links, so the manager no longer
        // points at this emptied bar.
        this.barManager.MainMenu = null;
    }
}
