/*
 * Hosts a set of registered source control list views in one document window and switches between
 * them. RegisterView records a caption and view type. FindOrCreateView builds each view lazily,
 * passing the presenter to its constructor. ActiveView docks the chosen view into the host panel
 * and brings it to the front. Setting Presenter activates the first registered view, so
 * registration must come before that assignment. BeginWaiting and EndWaiting swap the host panel
 * for a progress control through a delayed timer, and shell commands and the shortcut context are
 * forwarded to the active view when it accepts them.
 */
namespace Devart.SytaTor.SourceControl.Views
{
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SourceControl.Presenters;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

internal class DocumentView : ToolWindowControl, IDocumentViewControl
{
    /// <summary>
    /// Occurs when size, position or contents of any control in current document has been changed.
    /// </summary>
    public event EventHandler Changed;

    /// <summary>
    /// Gets or sets an instance of the <see cref="Devart.Shell.IDocument"/> object 
    /// containing control.
    /// </summary>
    public IDocument Document { get; set; }

    /// <summary>
    /// Only views created after this point receive the new presenter; a view already built keeps
    /// the presenter it was constructed with, because FindOrCreateView returns the cached instance.
    /// With no registered views, the value is only stored.
    /// </summary>
    public DocumentViewPresenter Presenter
    {
        get { return presenter; }
        set
        {
            presenter = value;
            if (views.Count > 0)
                ActiveView = (ISourceControlView)this.FindOrCreateView(views[0].Type);
        }
    }

    public DocumentTopPanel TopPanel
    {
        get { return topPanel; }
    }

    public ProgressControl ProgressControl
    {
        get { return progressControl; }
    }

    public ISourceControlView ActiveView
    {
        get { return activeView; }
        set
        {
            // Earlier views stay in pnHost's Controls; BringToFront raises the new fill-docked
            // view above them so it is the one shown. The value must be a Control, or the cast
            // throws.
            activeView = value;
            pnHost.SuspendLayout();
            var newActive = (Control)value;
            pnHost.Controls.Add(newActive);
            newActive.BringToFront();
            pnHost.ResumeLayout(true);
            views.Where(v => v.GetView() == value).First();
        }
    }

    /// <summary>
    /// Registers source control view.
    /// </summary>
    /// <param name="caption">Caption to display</param>
    /// <param name="imageId">Image index</param>
    /// <param name="viewType">Type of the view class</param>
    public void RegisterView(string caption, int imageId, Type viewType)
    {
        // No control is created here; the instance is built on the first FindOrCreateView call for
        // this type.
        var view = new DocumentViewInfo
        {
            Name = caption,
            Type = viewType,
        };

        views.Add(view);
    }

    /// <summary>
    /// Finds or creates view with specified type
    /// </summary>
    /// <param name="type">Type of the source control list view</param>
    /// <returns>Instantiated view</returns>
    public Control FindOrCreateView(Type type)
    {
        // If a type was registered twice, the first registration wins. An unregistered type yields
        // null, which callers then cast to ISourceControlView as null.
        DocumentViewInfo view = views.Where(v => v.Type == type).FirstOrDefault();
        if (view == null)
            return null;

        if (view.GetView() == null)
        {
            // The view type needs a public constructor that takes the presenter, or Activator
            // throws. It receives whatever Presenter holds at this moment, which may still be
            // null.
            var listView = (Control)Activator.CreateInstance(view.Type, this.Presenter);
            ((ISourceControlView)listView).OnDefaultStyleChanged(ServiceManager.VisualStyle);
            listView.Dock = DockStyle.Fill;
            // The instance is cached, so switching away and back reuses the same control along
            // with its state.
            view.SetView(listView);
        }

        return view.GetView();
    }

    /// <summary>
    /// Starts waiting and shows ProgressControl after a short delay
    /// </summary>
    /// <param name="onOkDemand">Determines whether operation can be stopped</param>
    public void BeginWaiting(bool onOkDemand)
    {
        // The flag is read by progressControl_OkClick to decide whether OK ends the wait.
        _onOkDemand = onOkDemand;
        // The timer interval is 500 ms, so if EndWaiting runs first the progress control never
        // appears and short operations leave pnHost visible throughout.
        timer.Start();
        TopPanel.BeginWait();
    }

    public void DoRefresh()
    {
        // activeView stays null until a view has been activated, so there is nothing to refresh.
        if (this.activeView == null)
            return;

        this.activeView.DoRefresh();
    }

    /// <summary>
    /// Hides ProgressControl and shows the hosted views
    /// </summary>
    public void EndWaiting()
    {
        // Disabling the timer cancels a pending tick; pnHost is restored whether or not the tick
        // already swapped it out.
        timer.Enabled = false;

        TopPanel.EndWait();
        this.progressControl.Visible = false;
        this.pnHost.Visible = true;
    }

    protected override void OnDefaultStyleChanged(IVisualStyleService visualStyleService)
    {
        base.OnDefaultStyleChanged(visualStyleService);
        TopPanel.BackColor = visualStyleService.GetColor(SkinColors.ToolWindow);
        TopPanel.ForeColor = visualStyleService.GetColor(SkinColors.ButtonControlText);

        this.BackColor = visualStyleService.GetColor(SkinColors.Control);
        this.ForeColor = visualStyleService.GetColor(SkinColors.ControlText);

        // Registered views that have not been created yet are skipped here; they get the current
        // style when FindOrCreateView builds them.
        foreach (Control control in pnHost.Controls)
        {
            var view = control as ISourceControlView;
            if (view != null)
            {
                view.OnDefaultStyleChanged(visualStyleService);
            }
        }

        // Presenter is still null when the constructor calls this method, so the presenter update
        // is skipped in that case.
        if (this.Presenter != null)
        {
            this.Presenter.UpdateStyle();
        }
    }

    /// <summary>
    /// Ends waiting when the operation can be stopped
    /// </summary>
    private void progressControl_OkClick(object sender, EventArgs e)
    {
        // When the operation was started as not stoppable, the OK click is ignored; otherwise
        // ending is routed through the presenter instead of calling EndWaiting here directly.
        if (_onOkDemand)
            presenter.EndWaiting();
    }

    private void topPanel_SettingsClick(object sender, EventArgs e)
    {
        this.Presenter.ShowSettingsForm();
    }

    /// <summary>
    /// Displays ProgressControl
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
        // The timer is stopped on the first tick, so each BeginWaiting swaps the panels at most
        // once.
        timer.Enabled = false;

        this.pnHost.Visible = false;
        this.progressControl.Visible = true;
    }

    private void topPanel_RefreshClick(object sender, EventArgs e)
    {
        Presenter.Refresh();
    }

    private void viewButton_Click(object sender, EventArgs e)
    {
        // The button's Tag must hold the DocumentViewInfo of the view to show; both casts throw
        // otherwise.
        var button = (TransparentButton)sender;
        this.ActiveView = (ISourceControlView)
                this.FindOrCreateView(((DocumentViewInfo)button.Tag).Type);
    }

    private void DocumentView_SizeChanged(object sender, EventArgs e)
    {
        if (this.progressControl != null)
        {
            // The progress control is centred in its parent using integer division. For a 1158×901
            // parent and a 395×252 control, Top = (901−252)/2 = 324 and Left = (1158−395)/2 = 381.
            this.progressControl.UpdateHeight();

            this.progressControl.Top = (this.progressControl.Parent.Height - this.progressControl.Height)/2;
            this.progressControl.Left = (this.progressControl.Parent.Width - this.progressControl.Width)/2;
        }
    }

    private void OnChanged()
    {
        if (this.Changed != null)
        {
            this.Changed(this, EventArgs.Empty);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        if (disposing && (this.nameFont != null))
        {
            // Setting the field to null prevents a second Dispose call from disposing the font
            // again.
            this.nameFont.Dispose();
            this.nameFont = null;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Docking lays out controls from the last one added to the first. That puts the bar dock
    /// controls on the edges, then borderTop at y 0, topPanel at 1, border at 61, and pnHost
    /// filling from 62. progressControl is added first, so it sits on top of the z-order, undocked,
    /// above pnHost.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.timer = new System.Windows.Forms.Timer(this.components);
        this.pnHost = new DevExpress.XtraEditors.PanelControl();
        this.topPanel = new DocumentTopPanel();
        this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
        this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        this.borderTop = new Devart.Shell.Controls.BorderControl();
        this.border = new Devart.Shell.Controls.BorderControl();
        this.progressControl = new Devart.SytaTor.Controls.ProgressControl();
        ((System.ComponentModel.ISupportInitialize)(this.pnHost)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
        this.SuspendLayout();
        this.timer.Interval = 500;
        this.timer.Tick += new System.EventHandler(this.timer_Tick);
        this.pnHost.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.pnHost.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnHost.Location = new System.Drawing.Point(0, 62);
        this.pnHost.Name = "pnHost";
        this.pnHost.Size = new System.Drawing.Size(1158, 839);
        this.pnHost.TabIndex = 15;
        this.topPanel.CategoryImage = null;
        this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.topPanel.Font = new System.Drawing.Font("Tahoma", 8.25F);
        this.topPanel.Location = new System.Drawing.Point(0, 1);
        this.topPanel.Name = "pnTopPanel";
        this.topPanel.ScaleControls = true;
        this.topPanel.Size = new System.Drawing.Size(1158, 60);
        this.topPanel.SourceImage = null;
        this.topPanel.SourceLine1 = "";
        this.topPanel.SourceLine2 = "";
        this.topPanel.SourceSuperTip = null;
        this.topPanel.TabIndex = 16;
        this.topPanel.TargetImage = null;
        this.topPanel.TargetLine1 = "";
        this.topPanel.TargetLine2 = "";
        this.topPanel.TargetSuperTip = null;
        this.topPanel.UseCustomActiveControlTracking = false;
        this.topPanel.RefreshClick += new System.EventHandler(this.topPanel_RefreshClick);
        this.topPanel.SettingsClick += new System.EventHandler(this.topPanel_SettingsClick);
        this.barManager1.DockControls.Add(this.barDockControlTop);
        this.barManager1.DockControls.Add(this.barDockControlBottom);
        this.barManager1.DockControls.Add(this.barDockControlLeft);
        this.barManager1.DockControls.Add(this.barDockControlRight);
        this.barManager1.Form = this;
        this.barManager1.MaxItemId = 1;
        this.barDockControlTop.CausesValidation = false;
        this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
        this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
        this.barDockControlTop.Size = new System.Drawing.Size(1158, 0);
        this.barDockControlBottom.CausesValidation = false;
        this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.barDockControlBottom.Location = new System.Drawing.Point(0, 901);
        this.barDockControlBottom.Size = new System.Drawing.Size(1158, 0);
        this.barDockControlLeft.CausesValidation = false;
        this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
        this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
        this.barDockControlLeft.Size = new System.Drawing.Size(0, 901);
        this.barDockControlRight.CausesValidation = false;
        this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
        this.barDockControlRight.Location = new System.Drawing.Point(1158, 0);
        this.barDockControlRight.Size = new System.Drawing.Size(0, 901);
        this.borderTop.Dock = System.Windows.Forms.DockStyle.Top;
        this.borderTop.Location = new System.Drawing.Point(0, 0);
        this.borderTop.Margin = new System.Windows.Forms.Padding(0);
        this.borderTop.Name = "borderTop";
        this.borderTop.Size = new System.Drawing.Size(1158, 1);
        this.borderTop.TabIndex = 13;
        this.border.Dock = System.Windows.Forms.DockStyle.Top;
        this.border.Location = new System.Drawing.Point(0, 61);
        this.border.Name = "border";
        this.border.Size = new System.Drawing.Size(1158, 1);
        this.border.TabIndex = 10;
        this.progressControl.Location = new System.Drawing.Point(282, 216);
        this.progressControl.Name = "progressControl";
        this.progressControl.Size = new System.Drawing.Size(395, 252);
        this.progressControl.TabIndex = 21;
        this.progressControl.OkClick += new System.EventHandler(this.progressControl_OkClick);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.progressControl);
        this.Controls.Add(this.pnHost);
        this.Controls.Add(this.border);
        this.Controls.Add(this.topPanel);
        this.Controls.Add(this.borderTop);
        this.Controls.Add(this.barDockControlLeft);
        this.Controls.Add(this.barDockControlRight);
        this.Controls.Add(this.barDockControlBottom);
        this.Controls.Add(this.barDockControlTop);
        this.DoubleBuffered = true;
        this.Name = "DocumentView";
        this.Size = new System.Drawing.Size(1158, 901);
        this.SizeChanged += new System.EventHandler(this.DocumentView_SizeChanged);
        ((System.ComponentModel.ISupportInitialize)(this.pnHost)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
        this.ResumeLayout(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DocumentView()
    {
        views = new List<DocumentViewInfo>(6);
        InitializeComponent();
        // The font is owned by this control and released in Dispose.
        this.nameFont = new System.Drawing.Font(VisualStyleConstants.FontUI.FontFamily, 12.0F);
        // If no style service is registered, no initial colours are applied here.
        IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
        if (service != null)
        {
            this.OnDefaultStyleChanged(service);
        }
    }

    /// <summary>
    /// Pairs a registered caption and view type with the view instance, which stays null until
    /// FindOrCreateView creates it.
    /// </summary>
    private class DocumentViewInfo
    {
        private string name;
        private Type type;
        private Control view;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Type Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public Control GetView()
        {
            return this.view;
        }

        public void SetView(Control view)
        {
            this.view = view;
        }
    }

    DocumentViewPresenter presenter;
    /// <summary>
    /// Holds null until a view is activated; command forwarding and DoRefresh check for that.
    /// </summary>
    ISourceControlView activeView;
    bool _onOkDemand;
    /// <summary>
    /// Holds registrations in the order they were made; index 0 is the view the Presenter setter
    /// activates.
    /// </summary>
    private List<DocumentViewInfo> views;
    private Font nameFont;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Timer timer;
    private DevExpress.XtraEditors.PanelControl pnHost;
    private DocumentTopPanel topPanel;
    private DevExpress.XtraBars.BarManager barManager1;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private Devart.Shell.Controls.BorderControl borderTop;
    private Devart.Shell.Controls.BorderControl border;
    private Devart.SytaTor.Controls.ProgressControl progressControl;

    #region IDocumentViewControl Members

    /// <summary>The shell view of the document that shows this control, or null.</summary>
    IDocumentView IDocumentViewControl.DocumentView
    {
        get
        {
            // Searches the owning document's views for the one whose Control is this instance. The
            // result is null if Document is not a view provider or no view matches.
            IDocumentViewProvider provider = Document as IDocumentViewProvider;
            if (provider != null && provider.Views != null)
                foreach (IDocumentView view in provider.Views)
                    if (view != null && view.Control == this)
                        return view;
            return null;
        }
    }

    /// <summary>
    /// Gets a value which indicates whether this document can serialize its content into xml file.
    /// Note that document window will not request document to serialize itself if this property returns false.
    /// </summary>
    public bool HasDataToSerialize
    {
        // Because this is false, the shell never asks this document to serialize, which is
        // consistent with the empty LoadFromXml and SaveToXml.
        get { return false; }
    }

    /// <summary>
    /// Deserializes document from <see cref="XmlReader"/> content.
    /// </summary>
    /// <param name="reader">XmlReader containing serialized document data.</param>
    /// <remarks>This method is invoked internally by <see cref="Devart.Shell.IWindowManager"/> when 
    /// deserializing data files. User should never call this method explicitly.</remarks>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadFromXml(XmlReader reader)
    {
    }

    /// <summary>
    /// Determines whether document has been modified after being loaded or saved and requires updating stored data files.
    /// </summary>
    /// <remarks>You should always set this property to <c>True</c> when control's content has been changed by user.</remarks>
    public bool Modified
    {
        get { return false; }
        set { }
    }

    /// <summary>
    /// Saves document to <see cref="XmlWriter"/>.
    /// </summary>
    /// <param name="writer">XmlWriter for serializing document contents.</param>
    /// <param name="saveCopy">Indicates whether document should be saved to new file(s) and leave the old one(s) untouched.</param>
    /// <remarks>This method is invoked internally by <see cref="Devart.Shell.IWindowManager"/> when 
    /// serializing data files. User should never call this method explicitly.</remarks>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveToXml(XmlWriter writer, bool saveCopy = false)
    {
    }

    /// <summary>
    /// Tells the shell associated with this document which shortcut context
    /// should be used when checking for shortcuts.
    /// </summary>
    public override string ShortcutContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // The active view supplies the shortcut context when it is a command target, so
            // shortcuts follow whichever view is currently in front.
            var vs = this.ActiveView as ICommandTarget;
            if (vs != null)
                return vs.ShortcutContext;

            return base.ShortcutContext;
        }
    }

    /// <summary>
    /// Notifies interface that command has been invoked.
    /// </summary>
    /// <param name="command">Command to invoke.</param>
    /// <param name="instance">Command parameter.</param>
    /// <returns>Command status.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override CommandStatus InvokeCommand(ICommand command, object instance)
    {
        // The base handles the command when no view is active or the active view is not a command
        // target.
        ICommandTarget commandTarget = this.ActiveView as ICommandTarget;
        if (commandTarget != null)
            return commandTarget.InvokeCommand(command, instance);

        return base.InvokeCommand(command, instance);
    }

    /// <summary>
    /// Updates command status.
    /// </summary>
    /// <param name="command">Command to update.</param>
    /// <param name="instance">Command parameter.</param>
    /// <returns>Command status.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override CommandStatus UpdateCommand(ICommand command, object instance)
    {
        // Command status follows the same routing as InvokeCommand, so enabled state and execution
        // always come from the same target.
        ICommandTarget commandTarget = this.ActiveView as ICommandTarget;
        if (commandTarget != null)
            return commandTarget.UpdateCommand(command, instance);

        return base.UpdateCommand(command, instance);
    }
    #endregion IDocumentViewControl Members
}
}
