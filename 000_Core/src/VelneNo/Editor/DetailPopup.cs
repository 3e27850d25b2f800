using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// The description window over a completion list (CompletionDropDown.DetailPopupView): its
  /// content is a LabeledTextBox whose bold label holds the list's description (Caption), whose
  /// underlined label holds the description's second part (CaptionFormat; a click on it goes back
  /// to the parent list) and whose input box takes the typed filter text (InputText).
  /// </summary>
  internal class DetailPopup : SuggestionForm
  {
    private readonly CompletionDropDown list;

    public DetailPopup(SyntaxEditor editor, CompletionDropDown list) : base(editor)
    {
      this.list = list;
      FormBorderStyle = FormBorderStyle.None;
      Height = Content.Height + 2;
      if (list != null)
        Width = list.Width;
    }

    protected override Control CreateListControl()
    {
      return new LabeledTextBox();
    }

    /// <summary>The completion list the popup describes.</summary>
    public CompletionDropDown GetList()
    {
      return list;
    }

    public LabeledTextBox Content
    {
      get { return (LabeledTextBox)ContentControl; }
    }

    public string Caption
    {
      get { return Content.GetBoldLabel().Text; }
      set
      {
        Content.GetBoldLabel().Text = value ?? string.Empty;
        Content.LayoutControls();
      }
    }

    public string CaptionFormat
    {
      get { return Content.GetUnderlineLabel().Text; }
      set
      {
        Content.GetUnderlineLabel().Text = value ?? string.Empty;
        Content.LayoutControls();
      }
    }

    public string InputText
    {
      get { return Content.GetInputBox().Text; }
      set { Content.GetInputBox().Text = value ?? string.Empty; }
    }

    protected override void OnResize(System.EventArgs e)
    {
      base.OnResize(e);
      Content.LayoutControls();
    }
  }
}
