namespace VelneNo.Editor
{
  /// <summary>
  /// The editor's process-wide defaults, which the host sets once before any edit is made
  /// (CustomSyntaxEdit's and TextEditorBase's static constructors) and each new edit reads:
  /// the selection's options, the word delimiters, the symbols painted for line ends, the file
  /// end and wrapped lines, the code-completion triggers and the collapsed-block image.
  /// </summary>
  internal static class EditConsts
  {
    /// <summary>Characters that open code completion as they are typed (none: the host opens it).</summary>
    public static string DefaultCodeCompletionChars = ".";

    /// <summary>Delay in milliseconds before code completion opens.</summary>
    public static int DefaultCompletionStartDelay = 500;

    /// <summary>The options a new Selection starts with.</summary>
    public static SelectionOptions DefaultSelectionOptions = SelectionOptions.AllowBlockSelection | SelectionOptions.DeselectOnDblClick | SelectionOptions.SelectLineOnTripleClick;

    /// <summary>Image index painted at a wrapped line's end; -1 paints the wrap symbol instead.</summary>
    public static int DefaultWrapImageIndex = -1;

    /// <summary>Width in pixels of the image that stands for a collapsed block.</summary>
    public static int DefaultCollasedImageWidth = 16;

    /// <summary>The characters that end a word.</summary>
    public static char[] DefaultDelimiters = " \t.,;:()[]{}<>+-*/%=!&|^~?'\"\\@#$".ToCharArray();

    /// <summary>Symbol painted after the last line when white space is shown.</summary>
    public static char EofSymbol = '\u00A7';

    /// <summary>Symbol painted at each line end when white space is shown ('\0': none).</summary>
    public static char EolSymbol = '\u00B6';

    /// <summary>Symbol painted where a long line wraps.</summary>
    public static char WordWrapSymbol = '\u21B5';
  }
}
