using System;
using System.Collections;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VelneNo.Editor.Dialogs;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The commands that CommandTable binds to the control itself: the search dialog and its
  /// shared settings (aqa), find next and previous, incremental search, macro recording and
  /// bracket matching.
  /// </summary>
  internal partial class EditorHost2 : ISearchTextSource
  {
    private b searchDialog = new PopupController();
    private string searchText = string.Empty;
    private bool incrementalActive;
    private bool incrementalBackward;
    private string incrementalText = string.Empty;
    private Point incrementalStart;
    private readonly ArrayList macro = new ArrayList();
    private bool recordingMacro;

    /// <summary>The search dialog (its settings are shared by every editor).</summary>
    public b aqa()
    {
      return searchDialog;
    }

    /// <summary>Shows the search dialog (Ctrl+F).</summary>
    public void ao0()
    {
      if (aqa() != null)
        aqa().Show(this, false, false);
    }

    /// <summary>Shows the search dialog for replacing (Ctrl+H).</summary>
    public void ao1()
    {
      if (aqa() != null)
        aqa().Show(this, false, true);
    }

    bool ISearchTextSource.arc(out string text)
    {
      text = ao7().GetSelectedText();
      return text.Length > 0;
    }

    string ISearchTextSource.aoo()
    {
      IEditorSettings buffer = GetBuffer() as IEditorSettings;
      return buffer != null ? buffer.WordAtPoint(GetCaretPosition()) ?? string.Empty : string.Empty;
    }

    /// <summary>The text last searched for: the head of the search dialog's history.</summary>
    private string GetSearchText()
    {
      if (aqa() != null && aqa().State.TextItems.Count > 0)
        return aqa().State.TextItems[0] as string ?? string.Empty;
      return searchText;
    }

    private void SetSearchText(string text)
    {
      searchText = text;
      if (aqa() != null)
      {
        IList history = aqa().State.TextItems;
        history.Remove(text);
        history.Insert(0, text);
      }
    }

    /// <summary>
    /// Takes the selected text (one line) or else the word at the caret as the text to search
    /// for (Ctrl+F3, Ctrl+Shift+F3); false when there is none.
    /// </summary>
    public bool aqu()
    {
      string text;
      if (!((ISearchTextSource)this).arc(out text) || text.IndexOf('\n') >= 0 || text.IndexOf('\r') >= 0)
        text = ((ISearchTextSource)this).aoo();
      if (text == null || text.Length == 0)
        return false;
      SetSearchText(text);
      return true;
    }

    public bool aqv()
    {
      return aqu();
    }

    public bool FindNext()
    {
      return Find(GetSearchText(), false);
    }

    public bool FindPrevious()
    {
      return Find(GetSearchText(), true);
    }

    public bool FindNextInSelection()
    {
      return Find(GetSearchText(), false);
    }

    public bool FindPreviousInSelection()
    {
      return Find(GetSearchText(), true);
    }

    public void ShowSearchNotFound(string message)
    {
      MessageBox.Show(FindForm(), message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Searches the source for <paramref name="text"/> with the search dialog's options, from the
    /// selection's end (forward) or start (backward), and selects the match.
    /// </summary>
    private bool Find(string text, bool backward)
    {
      ISearchTarget target = GetBuffer() as ISearchTarget;
      if (target == null || text == null || text.Length == 0)
        return false;
      LineEndingKind flags = aqa() != null ? aqa().State.Flags : Defaults.DefaultLineFlags;
      flags = backward ? flags | LineEndingKind.e : flags & ~LineEndingKind.e;
      Regex regex = null;
      if ((flags & LineEndingKind.d) != 0)
      {
        try
        {
          regex = new Regex(text, (flags & LineEndingKind.b) == 0 ? RegexOptions.IgnoreCase : RegexOptions.None);
        }
        catch (ArgumentException)
        {
          return false;
        }
      }
      IEditorSettings buffer = GetBuffer() as IEditorSettings;
      Hashtable separators = buffer != null ? buffer.GetSeparatorSet() : new Hashtable();
      TextSelectionController selected = ao7();
      Point position = GetCaretPosition();
      if (!selected.IsSelectionNone())
      {
        Rectangle rect = selected.GetSelectionRectangle();
        position = backward ? rect.Location : rect.Location + rect.Size;
      }
      int length;
      Match match;
      if (!IEditorSettings.FindNextMatch(target, separators, text, flags, regex, ref position, out length, out match))
        return false;
      string newLine = target.GetNewLine();
      Point end = IEditorSettings.OffsetToPosition(target, IEditorSettings.PositionToOffset(target, position, newLine) + length, newLine);
      document.MoveCaretTo(backward ? position.X : end.X, backward ? position.Y : end.Y);
      selected.SetSelectionRange(SelectionType.Stream, position, end);
      ScrollToPoint(end);
      Invalidate();
      return true;
    }

    /// <summary>Starts an incremental search forward (Ctrl+I).</summary>
    public void StartIncrementalSearch()
    {
      aq8(false);
    }

    /// <summary>Starts an incremental search, backward when <paramref name="backward"/> is set (Ctrl+Shift+I).</summary>
    public void aq8(bool backward)
    {
      incrementalActive = true;
      incrementalBackward = backward;
      incrementalText = string.Empty;
      incrementalStart = GetCaretPosition();
    }

    public bool IsIncrementalActive()
    {
      return incrementalActive;
    }

    public string GetIncrementalText()
    {
      return incrementalText;
    }

    /// <summary>
    /// Sets the incremental search's text and, when <paramref name="search"/> is set, searches for
    /// it again from where the search started.
    /// </summary>
    public void ApplyIncrementalText(string text, bool search)
    {
      incrementalText = text ?? string.Empty;
      if (!search)
        return;
      ao7().ClearSelection();
      document.MoveCaretTo(incrementalStart.X, incrementalStart.Y);
      if (incrementalText.Length > 0)
        Find(incrementalText, incrementalBackward);
    }

    /// <summary>Ends the incremental search; its text becomes the text searched for next.</summary>
    public void EndIncrementalSearch()
    {
      incrementalActive = false;
      if (incrementalText.Length > 0)
        SetSearchText(incrementalText);
    }

    /// <summary>Moves the caret to the bracket matching the one at the caret (Ctrl+]).</summary>
    public void alr()
    {
      ao7().GoToMatchingBracket();
    }

    public bool IsRecordingMacro()
    {
      return recordingMacro;
    }

    /// <summary>Adds a key binding run while recording (ShortcutRegistry.TryExecuteBinding).</summary>
    public void MacroRecord(SerializableCommandBinding binding)
    {
      macro.Add(binding);
    }

    /// <summary>
    /// Starts or stops recording a macro (Ctrl+Shift+R). The binding that stops it was recorded
    /// before it ran, and is dropped.
    /// </summary>
    public void amy()
    {
      if (recordingMacro)
      {
        recordingMacro = false;
        if (macro.Count > 0)
          macro.RemoveAt(macro.Count - 1);
      }
      else
      {
        macro.Clear();
        recordingMacro = true;
      }
    }

    /// <summary>Runs the recorded macro (Ctrl+Shift+P); nothing while recording.</summary>
    public void amz()
    {
      if (recordingMacro)
        return;
      foreach (CommandBinding binding in macro.ToArray())
      {
        if (binding.CommandHandler != null)
          binding.CommandHandler();
        else if (binding.ActionHandler != null)
          binding.ActionHandler(binding.Argument);
      }
    }
  }
}
