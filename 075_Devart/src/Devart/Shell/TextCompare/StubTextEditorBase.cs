/*
 * Null-object text editor that satisfies IStubTextEditor and its related interfaces without any
 * text or window. It keeps only a Document and a Selection. All other members return fixed empty
 * or neutral values, and event add and remove accessors discard their handlers. The property
 * accessor reports a fixed set of supported names and answers each with a constant.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.TextCompare
{
  public class StubTextEditorBase : IStubTextEditor
  {
    #region IStubTextEditor Members

    /// <summary>
    /// Apart from selection, this is the only state: it is stored and returned unchanged, with no
    /// validation or notification.
    /// </summary>
    IDocument document;

    public string CurrentWord
    {
      get { return string.Empty; }
    }

    public IDocument Document
    {
      get
      {
        return document;
      }
      set
      {
        document = value;
      }
    }

    public string SelectedText
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Routed through Handle, which is IntPtr.Zero, so callers get no window.
    /// </summary>
    public IntPtr TextWindowHandle
    {
      get { return this.Handle; }
    }

    Rectangle selection;
    public Rectangle Selection
    {
      get
      {
        return selection;
      }
      set
      {
        selection = value;
      }
    }

    public object UndoManager
    {
      get { return null; }
    }

    public int GetLineLength(int lineIndex)
    {
      return 0;
    }

    /// <summary>
    /// LinesCount is 1, so index 0 (or any negative index) yields an empty string and index 1 or
    /// above yields null. Example: GetLine(0) returns an empty string and GetLine(3) returns null.
    /// </summary>
    public string GetLine(int lineIndex)
    {
      return lineIndex < LinesCount ? string.Empty : null;
    }

    public void StartCompoundAction(string name)
    {
    }

    public void FinishCompoundAction()
    {
    }

    public Point OffsetToLineColumn(int offset)
    {
      return Point.Empty;
    }

    public int LineColumnToOffset(int line, int column)
    {
      return 0;
    }

    public bool LoadFromFile(string fileName)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Empty add and remove accessors drop every handler: no event is ever raised, and no reference
    /// to a subscriber is kept. The explicitly implemented events are only reachable through
    /// ITextEditor.
    /// </summary>
    event KeyEventHandler ITextEditor.KeyUp
    {
      add { }
      remove { }
    }

    event KeyEventHandler ITextEditor.KeyDown
    {
      add { }
      remove { }
    }

    event EventHandler ITextEditor.KeyPressed
    {
      add { }
      remove { }
    }

    public event KeyPressEventHandler KeyPressing
    {
      add { }
      remove { }
    }

    public event EventHandler<StringEventArgs> TextCopied
    {
      add { }
      remove { }
    }

    public event EventHandler<StringEventArgs> TextCut
    {
      add { }
      remove { }
    }

    event EventHandler<StringEventArgs> ITextEditor.TextPasted
    {
      add { }
      remove { }
    }

    public Point CaretPosition
    {
      get
      {
        return Point.Empty;
      }
      set
      {
      }
    }

    /// <summary>
    /// Virtual so a derived editor can report real state; here reads are false and writes are
    /// ignored.
    /// </summary>
    public virtual bool Modified
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    /// <summary>
    /// Reads are always true and the setter is ignored, so the stub cannot be made editable without
    /// overriding.
    /// </summary>
    public virtual bool ReadOnly
    {
      get
      {
        return true;
      }
      set
      {
      }
    }

    /// <summary>
    /// One line is reported even though Text is empty, TextLength is 0 and IsEmpty is true.
    /// </summary>
    public int LinesCount
    {
      get { return 1; }
    }

    public string Text
    {
      get
      {
        return string.Empty;
      }
      set
      {
      }
    }

    public int TextLength
    {
      get { return 0; }
    }

    public bool IsEmpty
    {
      get { return true; }
    }

    public ITextMarkerCollection Markers
    {
      get { return null; }
    }

    public string GetSpanText(TextSpan span)
    {
      return string.Empty;
    }

    public void AppendText(string textToAppend)
    {
    }

    public void ReplaceText(Point startPosition, Point endPosition, string replaceText)
    {
    }

    public void InitializeText(string text)
    {
    }

    public Point PosToClient(int line, int column)
    {
      return Point.Empty;
    }

    public Point ClientToPos(int x, int y)
    {
      return Point.Empty;
    }

    public Point ScreenToText(int x, int y)
    {
      return Point.Empty;
    }

    public Point TextToScreen(int x, int y)
    {
      return Point.Empty;
    }

    /// <summary>
    /// All four outputs are zero, describing an empty scroll range with nothing visible.
    /// </summary>
    public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
    {
      minimum = 0;
      maximum = 0;
      position = 0;
      visibleUnits = 0;
    }

    public void SetScrollPosition(bool vertical, int position)
    {
    }

    public bool IsValidText(Point position)
    {
      throw new NotImplementedException();
    }

    public int GetLexerStyle(Point position)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// The dialog is never shown; Cancel is returned at once.
    /// </summary>
    public DialogResult ShowWinFormsDialog(Form dialog)
    {
      return DialogResult.Cancel;
    }

    public event EventHandler<TextSelectionChangedEventArgs> SelectionChanged
    {
      add { }
      remove { }
    }

    public event EventHandler<TextChangedEventArgs> TextChanged
    {
      add { }
      remove { }
    }

    public event EventHandler<CaretPositionChangedEventArgs> CaretPositionChanged
    {
      add { }
      remove { }
    }

    event EventHandler<TextMouseEventArgs> ITextEditor.MouseAction
    {
      add { }
      remove { }
    }

    event EventHandler<TextPaintEventArgs> ITextEditor.TextPainted
    {
      add { }
      remove { }
    }

    event ScrollChangesEventHandler ITextEditor.ScrollChanged
    {
      add { }
      remove { }
    }

    event DragEventHandler ITextEditor.DragOverEditor
    {
      add { }
      remove { }
    }

    event DragEventHandler ITextEditor.DragDropEditor
    {
      add { }
      remove { }
    }

    public void Redraw(bool immediately)
    {
    }

    public virtual void Activate()
    {
    }

    /// <summary>
    /// Virtual, unlike ScreenToClient, so only this direction of conversion can be overridden.
    /// </summary>
    public virtual Point ClientToScreen(Point point)
    {
      return Point.Empty;
    }

    public Point ScreenToClient(Point point)
    {
      return Point.Empty;
    }

    public double GetLineHeight()
    {
      return 1.0;
    }

    public Point DisplayPointToRealPoint(Point p)
    {
      return Point.Empty;
    }

    public event EventHandler Activated
    {
      add { }
      remove { }
    }

    #endregion

    #region IDisposable Members

    public virtual void Dispose()
    {
    }

    #endregion

    #region ITextEditorPropertiesAccessor Members

    /// <summary>
    /// Matches the ten names exactly and case-sensitively; a null or any other name falls to
    /// default and gives false.
    /// </summary>
    public bool IsPropertySupported(string propertyName)
    {
      switch (propertyName)
      {
        case "AllowOutlining":
        case "Font":
        case "GutterVisible":
        case "DrawLineModifiers":
        case "DrawStatementContours":
        case "WordWrap":
        case "ClientSize":
        case "ScrollBars":
        case "Inplaced":
        case "CornerPanel":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Answers with constants. A new Font and a new Panel are created on every call. A null name or
    /// an unlisted name throws ArgumentException naming it.
    /// </summary>
    public object GetProperty(string propertyName)
    {
      switch (propertyName)
      {
        case "GutterVisible":
          return true;
        case "DrawLineModifiers":
          return false;
        case "DrawStatementContours":
          return false;
        case "AllowOutlining":
          return true;
        case "ScrollBars":
          return ScrollBars.None;
        case "WordWrap":
          return false;
        case "Inplaced":
          return true;
        case "Font":
          return new Font("Courier New", 10);
        case "CornerPanel":
          return new Panel();
        case "ClientSize":
          return Size.Empty;
        case "HasRightBorderLine":
          return true;
        default:
          throw new ArgumentException(string.Format("The property {0} is not supported.", propertyName));
      }
    }

    /// <summary>
    /// The seven accepted names discard the value. Font, ClientSize, CornerPanel and any other name
    /// throw ArgumentException, even those that IsPropertySupported reports as supported.
    /// </summary>
    public void SetProperty(string propertyName, object value)
    {
      switch (propertyName)
      {
        case "GutterVisible":
          break;
        case "DrawLineModifiers":
          break;
        case "DrawStatementContours":
          break;
        case "AllowOutlining":
          break;
        case "Inplaced":
          break;
        case "ScrollBars":
          break;
        case "WordWrap":
          break;
        default:
          throw new ArgumentException(string.Format("The property {0} is not supported.", propertyName));
      }
    }

    #endregion
    #region IComponent Members

    event EventHandler IComponent.Disposed
    {
      add { }
      remove { }
    }

    /// <summary>
    /// Always null; assignments are discarded.
    /// </summary>
    public ISite Site
    {
      get { return null; }
      set { }
    }

    #endregion
    #region ICommandTargetBase Members

    public IntPtr Handle
    {
      get { return IntPtr.Zero; }
    }

    public bool CanCopy
    {
      get { return false;}
    }

    public bool CanCut
    {
      get { return false; }
    }

    public bool CanPaste
    {
      get { return false; }
    }

    public void Copy()
    {
    }

    public void Cut()
    {
    }

    public void Paste()
    {
    }

    public string ShortcutContext
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Handlers passed here are discarded, and both command methods below answer NotSupported for
    /// any command.
    /// </summary>
    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return CommandStatus.NotSupported;
    }

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return CommandStatus.NotSupported;
    }

    #endregion

    public IHelpContext HelpContext
    {
      get { return null; }
    }
  }
}
