/*
 * Wraps a text file as a shell document edited through a text editor control. Text lives in a
 * private field until an editor exists; after that the Text property reads and writes through the
 * editor. Loading reads the file with an explicit, detected or default encoding, sets ReadOnly
 * from the file attributes and clears the modified state. Saving writes Text in the current
 * Encoding and, unless it saves a copy, takes on the new file name. The loading flag stops
 * programmatic text assignments from raising document state changes, and restore support writes
 * modified text to a cache file and later lays it over the reloaded file.
 */
namespace Devart.Shell
{
  using System;
  using System.Text;
  using System.IO;
  using System.Collections;
  using System.ComponentModel;
  using System.Drawing;
  using Devart.Shell.Common.Document;
  using Devart.Shell.Common.Model;
  using Devart.Shell.Common.Utils;
  using System.Globalization;
  using System.Runtime;

  public class TextDocument: Document, IPersistFileFormat, ISupportEncoding, IRestorableDocument
  {
    #region Fields

    private ITextEditor textEditor;
    /// <summary>
    /// True only while text is assigned programmatically, so textEditor_TextChanged ignores those
    /// changes.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Holds the document text only while no editor exists; once textEditor is set, the Text
    /// property no longer reads or writes this field.
    /// </summary>
    private string text;
    /// <summary>
    /// Null means no encoding was chosen, and the Encoding property then falls back to the virtual
    /// DefaultEncoding.
    /// </summary>
    private Encoding encoding;
    /// <summary>
    /// Set in Dispose after the editor handler is detached; from then on Modified no longer asks
    /// the editor.
    /// </summary>
    private bool isDisposed;

    #endregion

    #region Ctors

    public TextDocument(string fileName, Encoding encoding, IHierarchy hierarchy, INode item):
      this(fileName, encoding, hierarchy, item, "Text")
    {
    }

    protected TextDocument(string fileName, Encoding encoding, IHierarchy hierarchy, INode item, string primaryView):
      base(hierarchy, item, primaryView)
    {
      this.encoding = encoding;
      FileName = fileName;
      this.Name = Path.GetFileName(fileName);
      // The view is registered under viewType and then looked up in Views by that same key, so a
      // subclass's primaryView must match for CreateViewControl to get it.
      CreatePrimaryView(primaryView);
    }

    #endregion

    #region Methods

    protected void CreatePrimaryView(string viewType)
    {
      RegisterView(new DocumentView(viewType, GlossaryRes.Text, "Text", string.Empty, -1));
      CreateViewControl(Views[viewType]);
    }

    #endregion

    #region Properties

    public override int ImageId
    {
      get
      {
        // The comparison ignores case, so "NOTES.TXT" gets TextFormatFile, while any other
        // extension, or none, gets TextFile.
        if (string.Compare(Path.GetExtension(FileName), ".txt", StringComparison.InvariantCultureIgnoreCase) == 0)
          return (int) ImageIndex.TextFormatFile;
        else
          return (int) ImageIndex.TextFile;
      }
    }

    public override bool Modified
    {
      get
      {
        // The document counts as modified if either the base flag or the editor's flag is set.
        bool modified = base.Modified;
        if (!modified && textEditor != null && !isDisposed)
          modified = textEditor.Modified;
        return modified;
      }
    }

    public override object UndoManager
    {
      get
      {
        if (textEditor != null)
          return textEditor.UndoManager;
        else
          return base.UndoManager;
      }
    }

    protected virtual TextEditorType EditorType
    {
      get
      {
        return TextEditorType.SourceCodeEditor;
      }
    }

    protected virtual Encoding DefaultEncoding
    {
      get
      {
        return Encoding.Default;
      }
    }

    private string Text
    {
      get
      {
        if (textEditor != null)
          return textEditor.Text;
        else
          return text;
      }
      set
      {
        if (textEditor != null)
          textEditor.Text = value;
        else
          text = value;
      }
    }

    #endregion

    #region Operations

    public override string MapLogicalView(string viewName)
    {
      // Only "Text", in any case, maps to the "Text" view; null, empty or other names give an
      // empty string.
      if (String.IsNullOrEmpty(viewName) || !viewName.Equals("Text", StringComparison.OrdinalIgnoreCase))
        return string.Empty;

      return "Text";
    }

    public override void Load(string fileName)
    {
      LoadInternal(fileName, LoadText(fileName));
    }

    public override void Save(string fileName, int formatIndex, bool saveCopy)
    {
      // On a normal save, a null or empty name means saving in place to FileName; a copy uses
      // whatever name was passed.
      if (!saveCopy && String.IsNullOrEmpty(fileName))
        fileName = FileName;

      // Writing through the Encoding property means a null encoding field yields DefaultEncoding,
      // and false overwrites any existing file.
      StreamWriter sw = new StreamWriter(fileName, false, Encoding);
      try
      {
        sw.Write(Text);
        sw.Flush();
      }
      finally
      {
        sw.Close();
      }

      // Saving a copy leaves the name, IsNew and the modified state untouched, which
      // SaveForRestore depends on.
      if (!saveCopy)
      {
        this.IsNew = false;
        if (fileName != FileName)
        {
          FileName = fileName;
          name = Path.GetFileName(fileName);
          if (!this.Modified && Window != null)
            Window.OnDocumentStateChanged();
        }
        this.SetModified(false);
      }
    }

    public override void OpenView(IDocumentView view)
    {
      if (view.Control == null)
        CreateViewControl(view);
      base.OpenView(view);
    }

    public override void OnClose()
    {
      base.OnClose();

      // Error removal is skipped when the error list service isn't loaded.
      if (Devart.Shell.ServiceManager.IsServiceLoaded(typeof(IErrorListService)))
        Devart.Shell.ServiceManager.ErrorList.RemoveErrors(this.Moniker);
    }

    public override void SetModified(bool modified)
    {
      // Both flags are cleared together because Modified combines them; clearing only the base
      // flag would still report a change.
      if (textEditor != null)
        textEditor.Modified = modified;
      base.SetModified(modified);
    }

    protected override void CreateViewControl(IDocumentView view)
    {
      base.CreateViewControl(view);
      if (view.Control == null)
      {
        // The editor kind comes from the virtual EditorType, so subclasses choose their own
        // editor.
        textEditor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(EditorType);
        ((IPropertyProvider)textEditor).SetProperty("Inplaced", false);

        textEditor.TextChanged += new EventHandler<TextChangedEventArgs>(textEditor_TextChanged);

        ((DocumentView)view).Control = textEditor as IDocumentViewControl;
        textEditor.Document = this;
        // The loading flag keeps this programmatic assignment from reaching OnUserTextChange.
        loading = true;
        textEditor.Text = Text;
        loading = false;
      }
      view.Visible = true;
    }

    public override void GetFormatList(IList formatList, ref int currentFormatIndex)
    {
      // The text filter is inserted at the front and selected, so a subclass can insert its own
      // filter ahead of it.
      formatList.Insert(0, GlossaryRes.TextFileFilter);
      currentFormatIndex = 0;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && textEditor != null)
      {
        // The handler is detached only on a disposing call, and isDisposed then stops Modified
        // from querying the editor.
        textEditor.TextChanged -= new EventHandler<TextChangedEventArgs>(textEditor_TextChanged);
        this.isDisposed = true;
      }
      base.Dispose(disposing);
    }

    private void LoadFileInternal(string fileName, string text)
    {
      FileName = fileName;
      this.Name = Path.GetFileName(fileName);
      loading = true;
      Text = text;
      loading = false;
      // ReadOnly is true only when the file exists and carries the read-only attribute; a missing
      // file gives false.
      ReadOnly = File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0;
    }

    private void LoadInternal(string fileName, string text)
    {
      LoadFileInternal(fileName, text);
      // Unlike LoadFileInternal alone, a full load marks the document as not new and unmodified.
      this.IsNew = false;
      this.SetModified(false);
    }

    private string LoadText(string fileName)
    {
      int fileLength = FileUtils.GetFileLength(fileName);
      // The MemoryFailPoint reserve is in megabytes. The file size in megabytes times four is requested, for
      // example a 10 MB file reserves 40 MB. Empty or unknown lengths use 1 MB.
      if (fileLength > 0)
        fileLength = 4 * fileLength;
      else
        fileLength = 1;
      try
      {
        using (new MemoryFailPoint(fileLength))
        {
          // An explicit encoding wins. Otherwise the detected one is used, but a detected
          // Encoding.Default is replaced by DefaultEncoding for this read only, while any other
          // detected encoding is stored for later saves.
          Encoding loadEncoding = encoding;
          if (loadEncoding == null)
          {
            loadEncoding = FileUtils.GetFileEncoding(fileName);
            if (loadEncoding == Encoding.Default)
              loadEncoding = DefaultEncoding;
            else
              this.encoding = loadEncoding;
          }
          StreamReader sr = new StreamReader(fileName, loadEncoding);
          if (sr != null)
          {
            string source;
            try
            {
              source = sr.ReadToEnd();
            }
            finally
            {
              sr.Close();
            }
            // A refusal from CanOpenText aborts the load as a cancellation.
            if (!CanOpenText(source))
              throw new OperationCanceledException();
            return source;
          }
        }
      }
      catch (OutOfMemoryException)
      {
        // Running out of memory, in the reservation or while reading, becomes a MessageException
        // that names the file.
        throw new MessageException(string.Format(CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, fileName));
      }
      return string.Empty;
    }

    private void OnUserTextChange()
    {
      // The window is told only when the document is new or the editor is empty after the change.
      if (IsNew || textEditor.IsEmpty)
      {
        if (Window != null)
          Window.OnDocumentStateChanged();
      }
    }

    private void textEditor_TextChanged(object sender, TextChangedEventArgs args)
    {
      if (!loading)
        OnUserTextChange();
    }

    public virtual Encoding Encoding
    {
      get
      {
        if (encoding == null)
          return DefaultEncoding;
        else
          return this.encoding;
      }
      set
      {
        this.encoding = value;
      }
    }

    bool IRestorableDocument.SaveForRestore(string file)
    {
      // A copy save leaves Modified unchanged, so the return value tells whether a cache file was
      // written.
      if (Modified)
        Save(file, -1, true);
      return Modified;
    }

    void IRestorableDocument.RestoreDocument(string file, string cacheFile)
    {
      // When the file exists, it is reloaded and the whole editor range, Point.Empty to the
      // maximum point, is replaced by the cached text. Otherwise the cached text is loaded under
      // the file name, leaving IsNew and the modified state as they were.
      if (!string.IsNullOrEmpty(file) && File.Exists(file))
      {
        Load(file);
        if (!string.IsNullOrEmpty(cacheFile) && File.Exists(cacheFile))
          textEditor.ReplaceText(Point.Empty, new Point(Int32.MaxValue, Int32.MaxValue), LoadText(cacheFile));
      }
      else
      {
        if (!string.IsNullOrEmpty(cacheFile) && File.Exists(cacheFile))
          LoadFileInternal(file, LoadText(cacheFile));
      }
    }

    #endregion
  }
}
