using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor.Diagramming;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// Provides a page in the Options dialog box to configure diagram pages parameters.
  /// </summary>
  public class OptionsPagePage : OptionsPageBase
  {
    #region Fields

    private PageOptionsControl optionsControl;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OptionsPagePage"/> class.
    /// </summary>
    /// <param name="optionsGroupId">Identifier of the options group.</param>
    public OptionsPagePage(string optionsGroupId)
      : base(optionsGroupId)
    {
      // InitializeStrings must run after InitializeComponent, because it overwrites the designer
      // caption "Page Settings" with the resource text.
      InitializeComponent();
      InitializeStrings();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets identifier for help in Contents file.
    /// </summary>
    public override string HelpKeyword
    {
      get { return DiagrammingHelpKeywords.OptionsDiagrammingPage; }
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
      // A group of any other type is ignored rather than cast with an exception, so nothing is
      // loaded.
      DiagrammingOptionsGroup options = optionGroup as DiagrammingOptionsGroup;
      if (options != null)
        optionsControl.SetOptions(options.PageOptions, options.PrintOptions.PrinterSettings);
    }

    /// <summary>
    /// Resets the options to its default values.
    /// </summary>
    /// <param name="optionGroup">Options to reset.</param>
    protected override sealed void ResetOptions(Shell.IOptionGroup optionGroup)
    {
      // Only the page options are reset here. Print options are reset by the print page.
      DiagrammingOptionsGroup options = optionGroup as DiagrammingOptionsGroup;
      if (options != null)
        options.ResetPageOptions();
    }

    #endregion Overriden methods

    #region Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.optionsControl = new Devart.SytaTor.Diagramming.PageOptionsControl();
      this.pnlHost.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlHost
      // 
      this.pnlHost.Controls.Add(this.optionsControl);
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
      this.lbCaption.Text = "Page Settings";
      // 
      // OptionsPagePage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Name = "OptionsPagePage";
      this.pnlHost.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Initializes the strings.
    /// </summary>
    private void InitializeStrings()
    {
      // The resource text replaces the designer caption, so this depends on InitializeComponent
      // having run first.
      this.lbCaption.Text = DiagrammingDesignRes.OptionsPagePage_lbCaption_Text;
    }

    #endregion Methods
  }
}
