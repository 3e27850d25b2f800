using System;
using DevExpress.XtraBars;
using Devart.Shell;

/// <summary>
/// Represents a toolbar whose visibility depends on the active UI contexts.
/// </summary>
internal sealed class ContextBar : CommandBarBase
{
    #region Fields

    private readonly int intLeftRightMargin;
	private readonly Bar barInstance;
	private readonly bool persistent;
    private readonly BarManagerCategory category;
    private bool barVisibilityIsUpdatingNow;

	#endregion

    #region Internal members

    /// <summary>
    /// Gets the width of the control area on the both sides of this bar.
    /// </summary>
    /// <value>The width, in pixels.</value>
    internal int Index()
    {
        return this.intLeftRightMargin;
    }

    /// <summary>
    /// Gets a value indicating whether this bar is persistent.
    /// </summary>
    /// <value><see langword="true"/> if this bar is persistent; otherwise, <see langword="false"/>.</value>
    internal bool IsPersistent()
    {
        return this.persistent;
    }
   
    /// <summary>
    /// Returns the underlying <see cref="Bar"/> object (internal version).
    /// </summary>
    internal Bar NativeBar()
    {
        return this.barInstance;
    }

    #endregion

    #region Private event handlers

    /// <summary>
    /// Called when the toolbar visibility state changes.
    /// </summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">Event data.</param>
    private void OnVisibleChanged(object sender, EventArgs e)
    {
        // The flag is set only while SetVisible changes the bar, so a programmatic change keeps
        // the stored visibility state and only a user-driven change reclassifies it.
        if (!this.barVisibilityIsUpdatingNow)
        {
            bool isToolbarVisibleInContext = false;

            // Get all currently active UI contexts
            IUIContextCollection coll = ServiceManager.UIContexts.ActiveContexts;

            // A bar hidden outside SetVisible is treated as hidden on purpose, so it stays hidden
            // across context switches instead of being reshown.
            if (!this.barInstance.Visible)
            {
                this.barVisibility = Visibility.AlwaysHidden;
                return;
            }

            // The search stops at the first active context that lists this bar; the flag is reset
            // per context so only that match counts.
            foreach (IUIContext context in coll)
            {
                isToolbarVisibleInContext = false;
                for (int i = 0; i < context.CommandBars.Count; i++)
                {
                    if (context.CommandBars[i] == this)
                    {
                        isToolbarVisibleInContext = true;
                        break;
                    }
                }
                if (isToolbarVisibleInContext)
                    break;
            }

            // Visible but listed by no active context means the bar is shown only until the
            // current contexts change, not permanently.
            if (isToolbarVisibleInContext)
           	    this.barVisibility = Visibility.Visible;
            else
                this.barVisibility = Visibility.HiddenInCurrentContext;                   
        }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ContextBar"/> class.
    /// </summary>
    /// <param name="barManager">The DevExpress BarManager instance of application shell.</param>
    /// <param name="name">The name that identifies this toolbar.</param>
    /// <param name="caption">The caption of this toolbar.</param>
    /// <param name="leftRightMargin">The width of the control area on the both sides of this bar.</param>
    /// <param name="packageGuid">GUID of the package, that created the command bar.</param>
    /// <param name="persistent">Indicates namely if the command bar should be persistent.</param>
    public ContextBar(BarManager barManager, string name, string caption, int leftRightMargin, Guid packageGuid, bool persistent)
        : base(barManager, CommandBarType.Toolbar, name, caption, packageGuid)
    {
        this.intLeftRightMargin = leftRightMargin;
        this.persistent = persistent;

        this.barInstance = new Bar(barManager, name);
        this.barInstance.Text = caption;
        // The bar starts hidden; SetVisible or a context change decides when it first appears.
        this.barInstance.Visible = false;
        this.barInstance.DockStyle = BarDockStyle.Top;
        // Subscribed last so the property assignments above do not raise the handler before the
        // bar is configured.
        this.barInstance.VisibleChanged += new EventHandler(this.OnVisibleChanged);
	    
	    // Create a new category if it has not been created yet
        if (barManager.Categories.IndexOf(caption) < 0)
	    {
		    // Bars sharing a caption share one category, so a second bar with the same caption
		    // reuses it rather than adding a duplicate.
		    this.category = barManager.Categories.Add(caption);
	    }
	    else
        {
		    this.category = barManager.Categories[caption];
	    }

        this.@interface = this.barInstance;
    }

    #endregion Constructors

    #region Overrrides

    protected override CommandControl CreateControl(ICommand command, CommandBarControlType controlType, int id)
    {
        CommandControl control = null;

        // Any type not listed throws, so a new control type must be added to a case before this
        // bar can host it.
        switch (controlType)
	    {
		    case CommandBarControlType.PushButton:
		    case CommandBarControlType.BarFolder:
		    case CommandBarControlType.ComboBox:
			    control = new DropDownControl(this, controlType, command, id);
			    break;

		    case CommandBarControlType.Button:
		    case CommandBarControlType.NewMenu:
		    case CommandBarControlType.NewToolbar:
		    case CommandBarControlType.BarPlacesSubMenu:
		    case CommandBarControlType.AutoComplete:
			    control = new CommandBarButtonControl(this, controlType, command, id);
			    break;

		    default:
			    throw new ArgumentException(string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    "Controls of type '{0}' are not supported.", controlType.ToString()));
	    }

        // Set visual category
	    control.ActualControl.Category = this.category;

	    return control;
    }

    /// <summary>
    /// Clears the contents of this object.
    /// </summary>
    protected override void ClearLinks()
    {
        this.barInstance.ClearLinks();
    }

    /// <summary>
    /// Removes all controls from the toolbar.
    /// </summary>
    public override void DetachControls()
    {            
        // Runs backwards because RemoveControl shrinks ItemLinks; forward iteration would skip the
        // link after each removed one.
        for (int i = this.barInstance.ItemLinks.Count - 1; i >= 0; i--)
        {
            this.RemoveControl(this.barInstance.ItemLinks[i].Item.Tag as CommandControl);
        }
    }

    #endregion

    #region IBar members

    public override string BarName()
    {
        return this.barInstance.BarName;
    }

    public override string Caption()
    {
        return this.barInstance.Text;
    }

    public override bool IsVisible()
    {
        return this.barInstance.Visible;
    }

    public override void SetVisible(bool value)
    {
        if (this.barInstance.Visible != value)
        {
            // Suppresses OnVisibleChanged so this change does not reclassify the bar as always
            // hidden or hidden in context.
            this.barVisibilityIsUpdatingNow = true;
            try
            {
                this.barInstance.Visible = value;
            }
            finally
            {
                this.barVisibilityIsUpdatingNow = false;
            }
        }
    }

    public override LinksInfo PersistedLinks()
    {
        return this.barInstance.LinksPersistInfo;
    }

    public override BarItemLinkCollection Links()
    {
        return this.barInstance.ItemLinks;
    }
    #endregion
}
