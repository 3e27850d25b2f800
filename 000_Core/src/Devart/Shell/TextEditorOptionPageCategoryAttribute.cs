namespace Devart.Shell
{
  /// <summary>The "TextEditor" category of the options tree, a top category, which holds the text editor's pages.</summary>
  public class TextEditorOptionPageCategoryAttribute : OptionPageCategoryAttribute
  {
    public const string Category = "TextEditor";

    public TextEditorOptionPageCategoryAttribute()
      : base(Category)
    {
      Name = "OptionsForm_TextEditor";
      Resource = typeof(TextEditorSR);
      Order = 10;
    }
  }
}
