using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.Diagramming;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// Provides a page in the Options dialog box to configure diagram print parameters.
  /// </summary>
  public class OptionsPagePrint : OptionsPageBase
  {
    #region Fields

    /// <summary>
    /// Main options control to edit options on this page.
    /// </summary>
    protected PrintOptionsControl optionsControl;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OptionsPagePrint"/> class.
    /// </summary>
    /// <param name="optionsGroupId">Identifier of the options group.</param>
    public OptionsPagePrint(string optionsGroupId)
      : base(optionsGroupId)
    {
      // The field is created inside InitializeComponent, so both the caption swap and the property
      // set below must follow it.
      InitializeComponent();
      InitializeStrings();

      // The printer cannot be changed from this page. Setting this before InitializeComponent
      // would dereference a null field.
      this.optionsControl.AllowChangePrinter = false;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets identifier for help in Contents file.
    /// </summary>
    public override string HelpKeyword
    {
      get { return DiagrammingHelpKeywords.OptionsDiagrammingPrint; }
    }

    #endregion Properties

    #region Methods

    #region Overriden methods

    /// <summary>
    /// Loads the page from specified options group.
    /// </summary>
    /// <param name="optionGroup">Options group to load.</param>
    protected override sealed void LoadToOptionsControl(Shell.IOptionGroup optionGroup)
    {
      // Groups of another type are skipped silently, and the control keeps its previous options.
      DiagrammingOptionsGroup options = optionGroup as DiagrammingOptionsGroup;
      if (options != null)
        this.optionsControl.Options = (options.PrintOptions);
    }

    /// <summary>
    /// Resets the options to its default values.
    /// </summary>
    /// <param name="optionGroup">Options to reset.</param>
    protected override sealed void ResetOptions(Shell.IOptionGroup optionGroup)
    {
      // Only the print options are reset here. Page options are reset by the page-settings page.
      DiagrammingOptionsGroup options = optionGroup as DiagrammingOptionsGroup;
      if (options != null)
        options.ResetPrintOptions();
    }

    #endregion Overriden methods

    #region Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.optionsControl = new Devart.SytaTor.Diagramming.PrintOptionsControl();
      this.pnlHost.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlHost
      // 
      this.pnlHost.Controls.Add(this.optionsControl);
      this.pnlHost.Padding = new System.Windows.Forms.Padding(16, 0, 0, 8);
      // 
      // optionsControl
      // 
      this.optionsControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.optionsControl.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
      this.optionsControl.Name = "optionsControl";
      this.optionsControl.Size = new System.Drawing.Size(408, 245);
      this.optionsControl.TabIndex = 0;
      // 
      // lbCaption
      // 
      this.lbCaption.Text = "Print Settings";
      // 
      // OptionsPagePrint
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Name = "OptionsPagePrint";
      this.pnlHost.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Initializes the strings.
    /// </summary>
    private void InitializeStrings()
    {
      // This overwrites the designer caption "Print Settings", so it must follow
      // InitializeComponent.
      this.lbCaption.Text = DiagrammingDesignRes.OptionsPagePrint_lbCaption_Text;
    }

    #endregion Methods
  }
}
