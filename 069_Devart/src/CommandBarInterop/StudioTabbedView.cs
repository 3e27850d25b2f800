/*
 * Customizes a DevExpress tabbed document view for the shell: tab header look, tab options,
 * context menus and the controller behind menu commands. The constructor sets header trimming and
 * system fonts, hooks PopupMenuShowing and subscribes to the option service. When that service
 * appears, the TabsAndWindows group is applied and later changes to it are followed. Menu items
 * from the popup and from UpdateBarItems are matched by caption against three lookup tables and
 * get their tags rebuilt around the Controller set in CreateController, which OnPopupMenuShowing
 * and RebindMenuTag depend on.
 */
namespace CommandBarInterop;

using DevExpress.Utils;
using DevExpress.Utils.DPI;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.DragEngine;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraTab;
using DevExpress.XtraTabbedMdi;
using Devart.Shell;
using Devart.Shell.Core.Events;
using Devart.Shell.Studio.XtraBars.Docking2010;
using Devart.Windows.Forms.Accessible;
using Devart.Windows.Forms.Drawing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Внутренний вид вкладок.
/// </summary>
internal class StudioTabbedView : TabbedView
{
    #region Private Fields
    /// <summary>
    /// Reflection cache for the menu tag type, filled on the first rebind and reused for every
    /// later tag with that type name.
    /// </summary>
    private ConstructorInfo menuTagConstructor;
    private PropertyInfo menuTagArgsProperty;

    /// <summary>
    /// Handle from DoWhenServiceCreated, released in OnDispose.
    /// </summary>
    private readonly IDisposable optionServiceSubscription;
    private StudioTabbedViewController controller;

    /// <summary>
    /// Keys are DevExpress localized captions read at construction, so items match only while their
    /// caption still equals that text; values are the shell captions shown instead.
    /// </summary>
    private readonly Dictionary<string, string> captionReplacements = new()
    {
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.FloatWindows)] = ShellSR.WindowWindowsCmdText,
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.FloatClose)] = ShellSR.WindowCloseAllCmdText,
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.FloatCloseAllButThis)] = ShellSR.CloseAllButThis,
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.TabbedMenuResetLayout)] = ShellSR.WindowResetLayoutCmdText
    };
    /// <summary>
    /// Maps original captions to indices passed to ServiceManager.Images.GetImage.
    /// </summary>
    private readonly Dictionary<string, int> captionImages = new()
    {
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.FloatClose)] = 17,
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.DocumentsCloseAll)] = 16,
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.DocumentsCloseAllButThis)] = 15
    };
    /// <summary>
    /// True puts a separator before the windows item; false removes one before the close items.
    /// </summary>
    private readonly Dictionary<string, bool> captionBeginGroups = new()
    {
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.FloatWindows)] = true,
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.FloatClose)] = false,
        [DocumentManagerLocalizer.GetString(DocumentManagerStringId.FloatCloseAllButThis)] = false
    };
    #endregion

    public StudioTabbedView(IContainer container)
        : base(container)
    {
        // The chained assignment gives all five header states the same path-style ellipsis
        // trimming.
        this.AppearancePage.Header.TextOptions.Trimming = this.AppearancePage.HeaderActive.TextOptions.Trimming = this.AppearancePage.HeaderDisabled.TextOptions.Trimming = this.AppearancePage.HeaderHotTracked.TextOptions.Trimming = this.AppearancePage.HeaderSelected.TextOptions.Trimming = Trimming.EllipsisPath;
        // Each call's result is passed into the next, so all five header state fonts receive the
        // system font.
        SystemFontAppearance.ApplySystemFont(
            SystemFontAppearance.ApplySystemFont(
                SystemFontAppearance.ApplySystemFont(
                    SystemFontAppearance.ApplySystemFont(
                        SystemFontAppearance.ApplySystemFont(this, view => view.AppearancePage.Header.Font),
                        view => view.AppearancePage.HeaderActive.Font),
                    view => view.AppearancePage.HeaderDisabled.Font),
                view => view.AppearancePage.HeaderHotTracked.Font),
            view => view.AppearancePage.HeaderSelected.Font);
        this.PopupMenuShowing += this.OnPopupMenuShowing;
        this.optionServiceSubscription = ServiceManager.DoWhenServiceCreated<IOptionService>(this.OnOptionServiceCreated, this.OnOptionServiceReleased);
    }

    #region Protected Methods
    protected override void OnDispose()
    {
        base.OnDispose();
        this.optionServiceSubscription.Dispose();
    }
    #endregion

    #region Private Properties
    private StudioTabbedViewController Controller
    {
        get => this.controller;
        set => this.controller = value;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Each element is cast to BarItem by the foreach. Example: an item whose caption is the
    /// localized FloatClose text gets image 17 and then the caption WindowCloseAllCmdText.
    /// </summary>
    public void UpdateBarItems(ArrayList items)
    {
        foreach (BarItem item in items)
        {
            // Image lookup runs before the caption is replaced, because the tables are keyed by
            // original captions.
            if (this.captionImages.TryGetValue(item.Caption, out int imageIndex))
                item.ImageOptions.Image = ServiceManager.Images.GetImage(imageIndex);
            if (this.captionReplacements.TryGetValue(item.Caption, out string caption))
            {
                item.Caption = caption;
                // Only the reset layout item is forced enabled.
                if (caption == ShellSR.WindowResetLayoutCmdText)
                    item.Enabled = true;
            }
            item.Tag = this.RebindMenuTag(item.Tag);
        }
    }
    #endregion

    #region Private Methods
    private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
    {
        // Changes to other option groups are ignored.
        if (e.OptionGroupId == "TabsAndWindows")
            this.ApplyTabOptions(e.OptionGroup);
    }

    private void ApplyTabOptions(IOptionGroup options)
    {
        // Batches the property changes; the finally block ends the update even if reading an
        // option throws.
        this.BeginUpdate();
        try
        {
            this.AppearancePage.HeaderActive.FontStyleDelta = this.AppearancePage.HeaderSelected.FontStyleDelta = options.GetValue<bool>("BoldTextOnSelectedTabs") ? FontStyle.Bold : FontStyle.Regular;
            this.DocumentGroupProperties.CloseTabOnMiddleClick = options.GetValue<bool>("CloseTabsWithMiddleClick") ? CloseTabOnMiddleClick.Default : CloseTabOnMiddleClick.Never;
            this.DocumentGroupProperties.ClosePageButtonShowMode = options.GetValue<ClosePageButtonShowMode>("CloseButtonShowMode");
            this.DocumentGroupProperties.HeaderLocation = options.GetValue<TabHeaderLocation>("TabLayout");
            this.DocumentGroupProperties.HeaderOrientation = options.GetValue<TabOrientation>("TabOrientation");
            this.DocumentGroupProperties.MultiLine = options.GetValue<bool>("MultiRowTabs");
            // Auto-fill is on only when both AutoFillTabs and MultiRowTabs are true.
            this.DocumentGroupProperties.HeaderAutoFill = options.GetValue<bool>("AutoFillTabs") && options.GetValue<bool>("MultiRowTabs") ? DefaultBoolean.True : DefaultBoolean.False;
            // The stored width is in unscaled pixels and is scaled by the form's DPI, so 200 at
            // 150% scaling becomes 300.
            this.DocumentProperties.MaxTabWidth = ScaleHelper.CreateScaleHelperByDPI(this.Manager.DockManager.Form).ScaleHorizontal(options.GetValue<int>("MaxTabWidth"));
        }
        finally
        {
            this.EndUpdate();
        }
    }

    protected override void OnScaleComponent(SizeF factor)
    {
        // Keeps MaxTabWidth as it was across base scaling, since ApplyTabOptions already stores a
        // DPI-scaled width.
        int maxTabWidth = this.DocumentProperties.MaxTabWidth;
        base.OnScaleComponent(factor);
        this.DocumentProperties.MaxTabWidth = maxTabWidth;
    }

    protected override DocumentGroup CreateDocumentGroup()
    {
        // UI autotest mode gets an AutotestDocumentGroup built from the same group properties.
        return !AccessibilitySettings.IsInUIAutotestMode() ? base.CreateDocumentGroup() : new AutotestDocumentGroup(this.DocumentGroupProperties);
    }

    protected override void RegisterListeners(BaseUIView view)
    {
        base.RegisterListeners(view);
        // Wraps the view's existing interaction listener; its new-document action publishes
        // NewDefaultDocumentEvent with empty args.
        NewDocumentListener listener = new NewDocumentListener(view.GetUIServiceListener<IUIInteractionServiceListener>());
        listener.SetNewDocumentAction(() => ServiceManager.Events.GetEvent<NewDefaultDocumentEvent>().Publish(EventArgs.Empty));
        view.RegisterUIServiceListener(listener);
    }

    protected override IBaseViewController CreateController()
    {
        // The base controller is still the one returned; the studio controller wrapping it is kept
        // only for menu commands and rebuilt tags.
        ITabbedViewController tabbedViewController = (ITabbedViewController)base.CreateController();
        this.Controller = new Devart.Shell.Studio.XtraBars.Docking2010.StudioTabbedViewController(tabbedViewController);

        return tabbedViewController;
    }

    private void OnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
        // Only menus over a document are rebuilt from the controller's commands; other menus keep
        // their items and go only through the caption pass below.
        BaseDocument document = e.HitInfo.Document;
        if (document != null)
        {
            e.Menu.Items.Clear();
            foreach (BaseViewControllerCommand controllerCommand in this.Controller.GetCommands(document))
            {
                e.Menu.Add(controllerCommand, document);
                if (controllerCommand is ServiceCommandAction menuViewControllerCommand)
                {
                    // Add appends, so the last item is the one just created for this command.
                    DXMenuItem dxMenuItem = e.Menu.Items[e.Menu.Items.Count - 1];
                    dxMenuItem.Visible = menuViewControllerCommand.Visible;
                    dxMenuItem.Enabled = menuViewControllerCommand.Enabled;
                    dxMenuItem.Caption = menuViewControllerCommand.Caption;
                    dxMenuItem.ImageOptions.Image = menuViewControllerCommand.GetCommandImage();
                }
            }
        }

        // Image and separator are set by the original caption before it is replaced, since all
        // three tables use original captions as keys.
        foreach (DXMenuItem xmenuItem in e.Menu.Items)
        {
            if (this.captionImages.TryGetValue(xmenuItem.Caption, out int imageIndex))
                xmenuItem.ImageOptions.Image = ServiceManager.Images.GetImage(imageIndex);
            if (this.captionBeginGroups.TryGetValue(xmenuItem.Caption, out bool beginGroup))
                xmenuItem.BeginGroup = beginGroup;
            if (this.captionReplacements.TryGetValue(xmenuItem.Caption, out string caption))
                xmenuItem.Caption = caption;
            xmenuItem.Tag = this.RebindMenuTag(xmenuItem.Tag);
        }
    }

    private object RebindMenuTag(object tag)
    {
        // Tags are recognized by type name only; any other tag, or null, is returned unchanged.
        if (tag == null || !tag.GetType().Name.Equals("BaseViewControllerMenuTag"))
            return tag;
        if (this.menuTagConstructor == null)
            this.menuTagConstructor = tag.GetType().GetConstructors()[0];
        if (this.menuTagArgsProperty == null)
            this.menuTagArgsProperty = tag.GetType().GetProperty("Args");
        // Builds a new tag of the same type around the studio controller, carrying over Args; this
        // relies on the first constructor taking the controller and args in that order.
        return this.menuTagConstructor.Invoke(new object[2]
        {
            this.Controller,
            this.menuTagArgsProperty.GetValue(tag)
        });
    }

    private void OnOptionServiceCreated(IOptionService optionService)
    {
        optionService.OptionsChanged += this.OnOptionsChanged;
        // Applies the current values at once, so tabs match the options before any change event
        // arrives.
        this.ApplyTabOptions(optionService.GetOptionGroup("TabsAndWindows"));
    }

    /// <summary>
    /// Detaches the handler added in OnOptionServiceCreated, so a released service no longer calls
    /// into this view.
    /// </summary>
    private void OnOptionServiceReleased(IOptionService optionService) => optionService.OptionsChanged -= this.OnOptionsChanged;
    #endregion
}
