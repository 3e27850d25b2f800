using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime;
using System.Windows.Forms;
using CodeEditorUi;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Core;
using Devart.Shell.Core.TextEditor;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;


namespace Devart.Shell
{
  /// <summary>
  ///    A customized <see cref="Selection"/>.
  /// </summary>
  internal class CustomSelection : Selection
  {
      #region Private fields
      /// <summary>
      /// This is the same object as the base owner. It is kept to reach editor-specific members
      /// through casts to EditorHost, SyntaxEdit and IEditNavigate.
      /// </summary>
      private readonly ISyntaxEdit syntaxedit;
      #endregion Private fields

      #region Static methods

      /// <summary>
      ///    Checks the MemoryFailPoint.
      /// </summary>
      /// 
      /// <param name="memory">
      ///    An amount of memory in bytes.
      /// </param>
      internal static void EnsureMemoryAvailable(int memory)
      {
        // A heuristic function for calculating memory limit
        memory /= (1 << 20);

        // Whole megabytes are multiplied by six. Example: 10 MiB requests a 60 MB fail point, and
        // anything under 1 MiB still checks 1 MB.
        try
        {
          using (new MemoryFailPoint(memory > 0 ? memory * 6 : 1))
          {
          }
        }
        catch (InsufficientMemoryException)
        {
          // Turns the low-level failure into a MessageException carrying a user-facing message.
          throw new MessageException(string.Format(CultureInfo.InvariantCulture, ErrorsRes.InsufficientMemory));
        }
      }
      #endregion Static methods

      #region Constructor

      /// <summary>
      ///    Initializes a new instance of the <see cref="CustomSelection"/> class.
      /// </summary>
      /// 
      /// <param name="owner">
      ///    Text control whose text this selection object represents.
      /// </param>
      public CustomSelection(ISyntaxEdit owner)
        : base(owner)
      {
        syntaxedit = owner;
      }
      #endregion Constructor

      #region Properties

      /// <summary>
      ///    Copies text to clipboard and gets selected text.
      /// </summary>
      public override string SelectedText
      {
        get
        {
          var selectedLength = 0;
          // Sums the lengths of all selected strings, one per line in block mode, before the base
          // builds the whole text.
          for (var i = 0; i < SelectedCount(); i++)
            selectedLength += SelectedString(i).Length;
          EnsureMemoryAvailable(selectedLength);

          return base.SelectedText;
        }
        set
        {
          // The value is dereferenced here, so it must not be null.
          EnsureMemoryAvailable(value.Length);

          base.SelectedText = value;
        }
      }

      /// <summary>
      ///    Text source associated with this editor.
      /// </summary>
      private ITextSource Source => syntaxedit.Source;

      private Point Position => syntaxedit.Position;

      #endregion Properties

      #region Methods

      /// <summary>
      ///    Selects word under cursor.
      /// </summary>
      public override void SelectWord()
      {
        // A lexer that supplies token ranges decides the word bounds. The caret moves to the end
        // first, then the start is anchored, giving a stream selection over the token.
        if (syntaxedit.Lexer is ITokenDataProvider tokenProvider && tokenProvider.TryGetTokenSelection(syntaxedit.Position, out var resultSelection))
        {
          syntaxedit.MoveTo(resultSelection.End);
          UpdateSelStart(resultSelection.Start);
          SetSelection(SelectionType.Stream, resultSelection.ToRect());
        }
        else
          base.SelectWord();
      }

      /// <summary>
      ///    Gives a value indicating whether the clipboard contains data in clipboard format.
      /// </summary>
      /// 
      /// <returns>
      ///    <b>True</b> if the clipboard is qualified; otherwise returns <b>False</b>.
      /// </returns>
      public override bool CanPaste()
      {
        // Clipboard access can throw while another process holds the clipboard or the thread state
        // is wrong. Both cases report that nothing can be pasted.
        try
        {
          return base.CanPaste();
        }
        catch (System.Runtime.InteropServices.ExternalException)
        {
        }
        catch (System.Threading.ThreadStateException e)
        {
          Tracer.WriteException(e);
        }

        return false;
      }

      /// <summary>
      ///    Deletes a whole line.
      /// </summary>
      public override void DeleteLine()
      {
        // With no selection the caret line is selected first. Either way, Delete then removes the
        // selection.
        if (IsEmpty)
          SelectLine();
        else
        {
          var start = new Point(0, SelectionRect.Top);
          // Ends at the start of the next line so that the line break is deleted too. The last
          // line has no next line, so the range stops at its end.
          var end = SelectionRect.Bottom < Source.Lines.Count - 1
            ? new Point(0, SelectionRect.Bottom + 1)
            : new Point(Source.Lines[SelectionRect.Bottom].Length, SelectionRect.Bottom);
          SetSelection(SelectionType.Stream, start, end);
        }

        Delete();
      }

      /// <summary>
      ///    Deletes all characters to the left of the caret.
      /// </summary>
      public override void DeleteLeft()
      {
        if (SelectionType == SelectionType.Block)
          DelBlockText(true);
        else
          base.DeleteLeft();
      }

      /// <summary>
      ///    Deletes all characters to the right of the caret.
      /// </summary>
      public override void DeleteRight()
      {
        if (SelectionType == SelectionType.Block)
          DelBlockText();
        else
          base.DeleteRight();
      }

      /// <summary>
      ///    Deletes all word from left caret position to the start of word at current caret position.
      /// </summary>
      public override void DeleteWordLeft()
      {
        ((ICustomSyntaxEdit)syntaxedit).ParentEditor.StartCompoundAction(TextEditorSR.UndoActionWordDeleteToStart);
        // One compound action groups the per-line deletions so that a single undo reverts them
        // all. The finally block closes it even if an exception is thrown.
        try
        {
          if (SelectionType == SelectionType.Block)
          {
            // A zero-width block is a column caret spanning several lines, so each line loses a
            // word. Otherwise the block content itself is deleted.
            if (SelectionRect.Width != 0)
              DelBlockText(true);
            else
              DelBlockWordText(true);
          }
          else
          {
            base.DeleteWordLeft();
          }
        }
        finally
        {
          ((ICustomSyntaxEdit)syntaxedit).ParentEditor.FinishCompoundAction();
        }
      }

      /// <summary>
      ///    Deletes all word from caret position to the end of word at current caret position.
      /// </summary>
      public override void DeleteWordRight()
      {
        ((ICustomSyntaxEdit)syntaxedit).ParentEditor.StartCompoundAction(TextEditorSR.UndoActionWordDeleteToEnd);
        try
        {
          if (SelectionType == SelectionType.Block)
          {
            if (SelectionRect.Width != 0)
              DelBlockText();
            else
              DelBlockWordText(false);
          }
          else
          {
            base.DeleteWordRight();
          }
        }
        finally
        {
          ((ICustomSyntaxEdit)syntaxedit).ParentEditor.FinishCompoundAction();
        }
      }

      /// <summary>
      ///    Gets the selection bounds for the specified line.
      /// </summary>
      /// 
      /// <param name="index">
      ///    Index for which a selection rect must be returned.
      /// </param>
      /// <param name="left">
      ///    Represents distance between the text begin and left boundary of selection for specified line.
      /// </param>
      /// <param name="right">
      ///    Represents distance between the text begin and right boundary of selection for specified line.
      /// </param>
      /// <returns>
      ///    <b>True</b> if selection region exists; otherwise returns <b>False</b>.
      /// </returns>
      public override bool GetSelectionForLine(int index, out int left, out int right)
      {
        // The next statement corresponds the behavior to the built-in code editor.
        var result = GetSelectionForLine(index, out left, out right, true);
        // A block selection that reports a whole-line range is treated as empty on that line.
        if (left == 0 && right == int.MaxValue && syntaxedit.Selection.SelectionType == SelectionType.Block)
          left = right = 0;
        return result;
      }

      /// <summary>
      ///    Inserts string at current text caret position. 
      ///    If <see cref="Selection"/> is not empty then current selection should be replaced by string value.
      /// </summary>
      /// 
      /// <param name="s">
      ///    String to insert.
      /// </param>
      public override void InsertString(string s)
      {
        if (SelectionType == SelectionType.Block)
          BlockInsertText(s);
        else
          base.InsertString(s);
      }

      /// <summary>
      ///    Breaks current line.
      /// </summary>
      public override void NewLine()
      {
        if (SelectionType == SelectionType.Block)
          BlockBreakLine();
        else
          base.NewLine();
      }

      /// <summary>
      ///    Pastes the clipboard contents onto the editor.
      /// </summary>
      public override void Paste()
      {
        try
        {
          string clipboardText = null;

          if (Clipboard.ContainsText(TextDataFormat.UnicodeText))
            clipboardText = (string)Clipboard.GetData(DataFormats.UnicodeText);
          else if (Clipboard.ContainsText(TextDataFormat.Text))
            clipboardText = (string)Clipboard.GetData(DataFormats.Text);

          if (clipboardText == null)
            return;

          // The text may be inserted once per selected line, so the request scales with the line
          // count. It is at least one when nothing is selected.
          EnsureMemoryAvailable(clipboardText.Length * Math.Max(SelectedCount(), 1));

          if (SelectionType == SelectionType.Block)
          {
            // When the clipboard line count equals the block's line count, each clipboard line
            // goes to its own row. Otherwise the whole text goes to every row. Example: "a\nb"
            // into a two-line block uses BlockPaste.
            if (clipboardText.Count(x => x.Equals('\n')) + 1 == SelectedCount())
              BlockPaste();
            else
              PasteText();
          }
          else
          {
            try
            {
              // The paste is bracketed in one source update.
              Source.BeginUpdate(UpdateReason.UndoRedo);
              base.Paste();
            }
            finally
            {
              Source.EndUpdate();
            }
          }
        }
        catch (System.Runtime.InteropServices.ExternalException)
        {
        }
        catch (System.Threading.ThreadStateException e)
        {
          Tracer.WriteException(e);
        }
      }

      /// <summary>
      ///    Keyboard handler of Shift+Tab key.
      /// </summary>
      public override void ProcessShiftTab()
      {
        // The editor's own navigation handler gets the first chance. Unindent runs only if that
        // handler does not take the key.
        if (!((IEditNavigate)syntaxedit).ProcessShiftTab(Position))
          UnIndent();
      }

      /// <summary>
      ///    Moves the cursor up one line and extend selection.
      /// </summary>
      /// <param name="selectionType">
      ///    Selection type.
      /// </param>
      public override void SelectLineUp(SelectionType selectionType)
      {
        // Reset last Vertical Navigation process if there is no current selection
        ((SyntaxEdit)syntaxedit).VertNavigate &= (SelectionType != SelectionType.None);

        base.SelectLineUp(selectionType);
      }

      /// <summary>
      ///    Moves the cursor down one line and extend selection.
      /// </summary>
      /// <param name="selectionType">
      ///    Selection type.
      /// </param>
      public override void SelectLineDown(SelectionType selectionType)
      {
        // Reset last Vertical Navigation process if there is no current selection
        ((SyntaxEdit)syntaxedit).VertNavigate &= (SelectionType != SelectionType.None);

        base.SelectLineDown(selectionType);
      }

      /// <summary>
      ///    Move selected lines.
      /// </summary>
      /// 
      /// <param name="up">
      ///    <b>True</b> to move lines up, <b>False</b> to move down;
      /// </param>
      public override void ShiftSelectedLines(bool up)
      {
        // With no selection, the caret line is treated as a zero-height rectangle.
        Rectangle selection = SelectionRect.IsEmpty ? new Rectangle(0, Position.Y, 0, 0) : SelectionRect;
        SelectionType currSelType = SelectionType;
        Point currentPos = Position;

        int lineCount = syntaxedit.Lines.Count;
        int DeltaUp = up ? -1 : 1;
        // Example: selection Y=3 with Bottom=5. Moving up swaps line 2 into position 6; moving
        // down swaps line 6 into position 3.
        int FirstLineToSwap = up ? selection.Y - 1 : selection.Bottom + 1;
        int LastLineToSwap = up ? selection.Bottom + 1 : selection.Y;

        // At the top or bottom edge there is no neighbouring line to swap with.
        if (FirstLineToSwap < 0 || FirstLineToSwap > lineCount - 1)
          return;

        ((ICustomSyntaxEdit)syntaxedit).ParentEditor.StartCompoundAction(up ? TextEditorSR.MoveLinesUpAction : TextEditorSR.MoveLinesDownAction);
        try
        {
          // Moving past the last line needs a target line beyond the end. A temporary line break
          // is added here and removed again below.
          if (LastLineToSwap == lineCount)
          {
            syntaxedit.Position = new Point(int.MaxValue, LastLineToSwap - 1);
            syntaxedit.BreakLine();
          }

          // The neighbouring line is moved to the other side of the selection, which shifts the
          // selection by one line.
          SetSelection(SelectionType.Stream, new Rectangle(0, FirstLineToSwap, 0, 1));
          Move(new Point(0, LastLineToSwap), true);

          if (syntaxedit.Lines.Count > lineCount)
          {
            syntaxedit.Position = new Point(int.MaxValue, syntaxedit.Lines.Count - 2);
            syntaxedit.UnBreakLine();
          }

          //Restore selection
          selection.Offset(0, DeltaUp);
          // The caret and the selection follow the moved lines.
          currentPos.Y += DeltaUp;

          syntaxedit.Position = currentPos;
          SetSelection(currSelType, selection);
        }
        finally
        {
          ((ICustomSyntaxEdit)syntaxedit).ParentEditor.FinishCompoundAction();
        }
      }

      /// <summary>
      ///    Writes to Clipboard the selected text.
      /// </summary>
      protected override void WriteToClipboard()
      {
        try
        {
          base.WriteToClipboard();
        }
        catch (System.Runtime.InteropServices.ExternalException)
        {
        }
        catch (System.Threading.ThreadStateException e)
        {
          Tracer.WriteException(e);
        }
      }

      #region Block Editing

      /// <summary>
      /// Must be paired with srcSettingsRestore, which undoes each step. Callers call it before try
      /// and restore in finally. Returns the original navigate options.
      /// </summary>
      private NavigateOptions srcSettingsChange(UpdateReason reason)
      {
        if (syntaxedit.Lexer is ITokenDataProvider provider)
          provider.BeginBufferUpdate();

        BeginUpdate();

        Source.BeginUpdate(reason);

        // Keep original PosBeyondEndOfLine option state
        var tmp = Source.NavigateOptions;
        // Allow to navigate to nonexistent character
        Source.SetNavigateOptions(tmp | NavigateOptions.BeyondEol);

        return tmp;
      }

      private void srcSettingsRestore(NavigateOptions tmp)
      {
        if (syntaxedit.Lexer is ITokenDataProvider provider)
          provider.EndBufferUpdate();

        Source.SetNavigateOptions(tmp);
        Source.EndUpdate();

        EndUpdate();
      }

      private void srcSelectionRestore(Rectangle selection, NavigateOptions tmp)
      {
        SetSelection(SelectionType.Block, selection);
        srcSettingsRestore(tmp);
      }
      #endregion

      #region Block Delete

      /// <summary>
      /// Deletes from the caret to the next/previous word start/end.
      /// </summary>
      private void DelBlockWordText(bool isForward = false)
      {
        // Rows are processed starting from the bottom one, with the selection cleared so that each
        // delete acts at the caret only.
        Rectangle r = SelectionRect;
        int cursory = Source.Position.Y;
        int oldWidth = int.MinValue;

        var tmp = srcSettingsChange(UpdateReason.Delete);

        try
        {
          Clear();

          for (int i = r.Height; i >= 0; i--)
          {
            // If it's DelWordBackwards we make sure we don't delete from the beginning of the line and
            // if there is not much text in line (or this is beyond the text scope) - we should not break
            // the text, only clear selection and move pos to the corresponding selection border
            if (isForward && Source.Lines[r.Y + i].Length >= r.X && r.X > 0 || !isForward && Source.Lines[r.Y + i].Length > r.X)
            {
              Source.MoveTo(r.Left, r.Top + i);
              if (isForward)
                DeleteWordLeft();
              else
                DeleteWordRight();
              oldWidth = Math.Max(oldWidth, Source.Position.X);
            }
          }

          // update selection width, for deleting last line in block,
          // we have set length of its selection zero.
          if (isForward && oldWidth != int.MinValue)
            r = new Rectangle(oldWidth, r.Top, 0, r.Height);
        }
        finally
        {
          // Restore the position in the file
          Source.MoveTo(r.Left, cursory);

          // Select block with all lines.
          srcSelectionRestore(r, tmp);
        }
      }

      private void DelBlockText(bool forward = false)
      {
        Rectangle r = SelectionRect;
        // The original caret row is kept so the caret can return to it after the per-line edits.
        int cursory = Source.Position.Y;
        var tmp = srcSettingsChange(UpdateReason.Delete);

        try
        {
          if (r.Width == 0)
          {
            Clear();
            for (int i = r.Height; i >= 0; i--)
            {
              // If it's DelLeft we make sure we don't delete from the beginning of the line and
              // if there is not much text in line (or this is beyond the text scope) - we should not break
              // the text, only clear selection and move pos to the corresponding selection border
              if (forward && Source.Lines[r.Y + i].Length >= r.X && r.X > 0)
              {
                Source.MoveTo(r.X, r.Y + i);
                base.DeleteLeft();
              }
              else if (!forward && Source.Lines[r.Y + i].Length > r.X)
              {
                Source.MoveTo(r.X, r.Y + i);
                base.DeleteRight();
              }
            }
          }
          else
          {
            Delete();
          }

          // Only the row is restored; the column stays where the last edit left it.
          Source.MoveTo(Source.Position.X, cursory);
        }
        finally
        {
          // Select all columns.
          SetSelection(SelectionType.Block, new Rectangle(r.X + (r.Width == 0 & forward && r.X > 0 ? -1 : 0), r.Y, 0, r.Height));

          srcSettingsRestore(tmp);
        }
      }

      #endregion

      #region Block Insert

      private void BlockInsertText(string c)
      {
        Rectangle r = SelectionRect;
        var tmp = srcSettingsChange(UpdateReason.UndoRedo);

        try
        {
          int cursory = Source.Position.Y;
          if (r.Width > 0)
            Delete();

          Clear();
          for (int i = r.Height; i >= 0; i--)
          {
            Source.MoveTo(r.X, r.Y + i);
            base.InsertString(c);
          }

          Source.MoveTo(Source.Position.X, cursory);
        }
        finally
        {
          // The column advances by the inserted length. Example: inserting "ab" at column 4 leaves
          // a zero-width block at column 6.
          SetSelection(SelectionType.Block, new Rectangle(r.X + c.Length, r.Y, 0, r.Height));

          srcSettingsRestore(tmp);
        }
      }

      #endregion

      #region Block Paste
      private void PasteText()
      {
        int line = SelectionRect.Y;
        Rectangle r = SelectionRect;
        var tmp = srcSettingsChange(UpdateReason.UndoRedo);
        try
        {
          if (r.Width > 0)
            Delete();

          Clear();
          for (int i = r.Height; i >= 0; i--)
          {
            Source.MoveTo(r.X, r.Y + i);
            int oldLine = Source.Lines.Count;
            base.Paste();

            // Counts lines added when a multi-line paste goes into a row.
            line += Source.Lines.Count - oldLine;
          }
        }
        finally
        {
          int height = r.Height + (line - r.Y);
          SetSelection(SelectionType.Block, new Rectangle(Position.X, Position.Y, 0, height - (Position.Y - r.Y)));

          srcSettingsRestore(tmp);
        }
      }

      private void BlockPaste()
      {
        var tmp = srcSettingsChange(UpdateReason.UndoRedo);
        try
        {
          int cursory = Source.Position.Y;
          // The block content is removed before pasting at the block's top-left corner.
          if (SelectionRect.Width > 0)
            DeleteLeft();

          //// get current position from beginning of page properly
          Source.MoveTo(SelectionRect.Left, SelectionRect.Top);

          Clear();

          //// start inserting
          base.Paste();

          Source.MoveTo(Source.Position.X, cursory);
        }
        finally
        {
          srcSettingsRestore(tmp);
        }
      }

      #endregion

      #region Block Break Line
      private void BlockBreakLine()
      {
        Source.BeginUpdate(UpdateReason.Formatting);
        try
        {
          int fromXCount = Position.Y;
          Rectangle r = SelectionRect;

          if (r.Width > 0)
            Delete();

          Clear();
          for (int i = r.Height; i >= 0; i--)
          {
            Source.MoveTo(r.X, r.Y + i);
            base.NewLine();
            fromXCount++;
          }
        }
        finally
        {
          Source.EndUpdate();
        }
      }
      #endregion

      #endregion Methods
  }
}
