using System;
using System.Windows.Forms;
using Devart.Shell.LanguageService;
using VelneNo.Editor.TextSource;

namespace Devart.Shell
{
  /// <summary>
  /// CustomSyntaxEdit's property and event forms, which its callers (TextEditorBase, CodeEditor,
  /// CustomPrinting) use while the class writes them as Get/Set methods and Add/Remove handler
  /// methods: each is the written method.
  /// </summary>
  internal partial class CustomSyntaxEdit
  {
    public IEditorSource EditorSource
    {
      get { return GetEditorSource(); }
      set { SetEditorSource(value); }
    }

    /// <summary>The option group the editor reads its options from ("Text", "TextPrint", ...).</summary>
    public string OptionGroup
    {
      get { return GetOptionGroupId(); }
      set { SetOptionGroupId(value); }
    }

    public bool AllowBreakpoints
    {
      get { return GetBreakpointsEnabled(); }
      set { SetBreakpointsEnabled(value); }
    }

    public TextChangedReason TextChangedReason
    {
      get { return GetTextChangedReason(); }
      set { SetTextChangedReason(value); }
    }

    public bool IsContoursEnabled
    {
      get { return contoursEnabled; }
      set { SetContoursEnabled(value); }
    }

    /// <summary>Typed input changed the text.</summary>
    public event EventHandler KeyboardInputChanged
    {
      add { AddContentChangedHandler(value); }
      remove { RemoveContentChangedHandler(value); }
    }

    /// <summary>A key press, before the editor handles it.</summary>
    public event KeyPressEventHandler KeyPressing
    {
      add { AddKeyPressHandler(value); }
      remove { RemoveKeyPressHandler(value); }
    }
  }
}
