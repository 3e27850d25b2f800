/*
 * A text document backed by an editor control that is created only when its view is attached.
 * Until then the content lives in pendingText, and the private Text property reads and writes
 * whichever of the two stores is active. LoadFile chooses an encoding, reads the whole file and
 * sets Text with editor events suppressed. SaveFile writes Text back using CurrentEncoding. The
 * modified state is kept in step between the base document and the editor.
 */
using System;
using System.Collections;
using System.Runtime;
using System.Windows.Forms;

using Devart.Shell;

public class TextDocument : DocumentBase, IPersistFileFormat, ISupportEncoding
{
    /// <summary>
    /// Null until OnViewAttached creates the editor.
    /// </summary>
    private ITextEditor editor;
    /// <summary>
    /// While true, editor TextChanged events are ignored, so loading text from code does not raise
    /// document state changes.
    /// </summary>
    private bool suppressTextEvents;
    private string pendingText;
    /// <summary>
    /// Null when no encoding is fixed; the ISupportEncoding getter then reports GetDefaultEncoding.
    /// </summary>
    private System.Text.Encoding textEncoding;

    public TextDocument(string fileName, System.Text.Encoding encoding, IHierarchy hierarchyItem, INode nodePart) : this(fileName, encoding, hierarchyItem,  nodePart, "Text")
    {
    }

    protected TextDocument(string fileName, System.Text.Encoding encoding, IHierarchy hierarchyItem, INode nodePart, string viewType)
        : base(hierarchyItem, nodePart, viewType)
    {
        this.textEncoding = encoding;
        this.FileName = fileName;
        this.Name = System.IO.Path.GetFileName(fileName);
        // Attaching the view creates the editor, so the virtual GetEditorType runs here, while
        // construction is still in progress.
        InitializeView(viewType);
    }

    #region Methods of Document
    protected void InitializeView(string viewType)
    {
        views.Add(new TextDocumentView(viewType, GlossaryRes.Text, "Text", String.Empty, -1));
        SetView(views.IndexOf(viewType));
    }

    public override int GetFileTypeCode()
    {
        // The extension check ignores case, so ".TXT" gets the same code as ".txt".
        if (String.Compare(System.IO.Path.GetExtension(FileName), ".txt", StringComparison.InvariantCultureIgnoreCase) == 0)
            return 44;
        return 42;
    }

    public override bool IsModified()
    {
        bool resultModified = base.IsModified();
        // The document counts as modified if either the base flag or the editor's flag is set.
        if (!resultModified && editor != null)
            resultModified = editor.Modified;
        return resultModified;
    }

    public override object GetUndoManager()
    {
        if (editor != null)
            return editor.UndoManager;
        return base.GetUndoManager();
    }

    protected virtual TextEditorType GetEditorType()
    {
        return TextEditorType.Simple;
    }

    protected virtual System.Text.Encoding GetDefaultEncoding()
    {
        return System.Text.Encoding.Default;
    }

    private string Text
    {
        get
        {
            if (editor != null)
            {
                return this.editor.Text;
            }
            return pendingText;
        }
        set
        {
            if (editor != null)
            {
                editor.Text = value;
            }
            else
            {
                this.pendingText = value;
            }
        }
    }

    public override string NormalizeFormat(string key)
    {
        if (String.IsNullOrEmpty(key))
            return String.Empty;
        if (key.Equals("Text", StringComparison.OrdinalIgnoreCase))
            return "Text";
        return String.Empty;
    }

    public override void LoadFile(string filename)
    {
        this.FileName = filename;
        this.Name = System.IO.Path.GetFileName(filename);
        try
        {
            // MemoryFailPoint takes a size in megabytes and throws InsufficientMemoryException if
            // that much may not be available. Four times the reported length is requested, or 1
            // when the length is zero or less.
            int dataLength = EncodingDetector.GetFileLength(filename);
            if (dataLength > 0)
                dataLength = dataLength * 4;
            else
                dataLength = 1;
            using (MemoryFailPoint memPoint = new MemoryFailPoint(dataLength))
            {
                //Some files contain info about their encoding at their first bytes
                System.Text.Encoding fileEncoding = this.textEncoding;
                // An encoding passed to the constructor wins; otherwise the encoding is detected
                // from the file.
                if (fileEncoding == null)
                {
                    fileEncoding = EncodingDetector.ExamineDocument(filename);
                    // When detection yields Encoding.Default, the subclass default is used for
                    // reading but not stored, so the Encoding getter keeps falling back to it.
                    if (fileEncoding == System.Text.Encoding.Default)
                    {
                        fileEncoding = this.GetDefaultEncoding();
                    }
                    else
                    {
                        this.textEncoding = fileEncoding;
                    }
                }
                string text;
                using (System.IO.StreamReader tr = new System.IO.StreamReader(filename, fileEncoding))
                {
                    text = tr.ReadToEnd();
                }
                // OnReadingStream can veto the load, which aborts it before any text is set.
                if (!this.OnReadingStream(text))
                    throw new OperationAbortedException();

                suppressTextEvents = true;
                this.Text = text;
                suppressTextEvents = false;

                isDirty = false;

                //Set the read-only property
                ReadOnly = System.IO.File.Exists(filename) &&
                    (System.IO.File.GetAttributes(filename) & System.IO.FileAttributes.ReadOnly) != 0;
                SetModified(false);
            }
        }
        catch (InsufficientMemoryException)
        {
            throw new MessageException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                ErrorsRes.FileSizeTooLarge, filename));
        }
        catch (OutOfMemoryException)
        {
            throw new MessageException(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                ErrorsRes.FileSizeTooLarge, filename));
        }
    }

    public override void SaveFile(string FileName, int FormatIndex, bool RememberFile)
    {
        // A null or empty name saves to the current file.
        if(FileName == ""|| FileName== null)
        {
            FileName= this.FileName;
        }

        System.IO.StreamWriter sw = new System.IO.StreamWriter(FileName, false, this.CurrentEncoding);
        try
        {
            sw.Write(this.Text);
            sw.Flush();
        }
        finally
        {
            sw.Close();
        }
        isDirty = false;

        // Save-as adopts the new path and name; the tracker is notified here only when the
        // document is unmodified.
        if (FileName != this.FileName)
        {
            this.FileName = FileName;
            name = System.IO.Path.GetFileName(FileName);
            if (!this.IsModified() && DocumentTracker != null)
                DocumentTracker.OnDocumentStateChanged();
        }
        SetModified(false);
    }

    public override void Close()
    {
        base.Close();
        // On close, this node's entries are removed from the error list, but only if that service
        // is loaded.
        if (ServiceManager.IsServiceLoaded(typeof(IErrorListService)))
            ServiceManager.ErrorList.RemoveErrors(Node);
    }

    public override void SetModified(bool modified)
    {
        // The editor flag is updated first so IsModified agrees with the base flag.
        if (editor != null)
            editor.Modified = modified;
        base.SetModified(modified);
    }
    #endregion

    #region Methods of ViewDocument
    public override void SetView(IDocumentView view)
    {
        // A view without a control gets its editor created before the base switches to it.
        if (view.Control == null)
            OnViewAttached(view);
        base.SetView(view);
    }

    protected override void OnViewAttached(IDocumentView view)
    {
        base.OnViewAttached(view);
        if (view.Control == null)
        {
            // The editor type comes from the virtual GetEditorType, so subclasses choose the
            // editor.
            editor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(this.GetEditorType());
            ((IPropertyProvider)editor).SetProperty("Inplaced", false);

            editor.TextChanged += new EventHandler<TextChangedEventArgs>(this.OutputTextChangedListener);
            ((TextDocumentView)view).Control = editor as IDocumentViewControl;
            editor.Document = this;
            suppressTextEvents = true;
            // Pending text is moved into the new editor, with null becoming empty and change
            // events suppressed.
            editor.Text = this.pendingText ?? string.Empty;
            suppressTextEvents = false;
        }
        view.Visible = true;
    }

    public override void AddFileFilter(IList filterPatterns, ref int defaultFilterIndex)
    {
        // The text filter goes to the front of the list and becomes the default.
        filterPatterns.Insert(0, GlossaryRes.TextFileFilter);
        defaultFilterIndex = 0;
    }

    protected override void DisposeEditor(bool disposing)
    {
        if (disposing && editor != null)
            editor.TextChanged -= new EventHandler<TextChangedEventArgs>(this.OutputTextChangedListener);
        base.DisposeEditor(disposing);
    }

    private void SetUpdateManagerPositions()
    {
        // The tracker is notified only when the document is dirty or the editor is empty.
        if (isDirty || editor.IsEmpty)
        {
            if (DocumentTracker != null)
                this.DocumentTracker.OnDocumentStateChanged();
        }
    }

    private void OutputTextChangedListener(Object sender, TextChangedEventArgs e)
    {
        if (!suppressTextEvents)
            this.SetUpdateManagerPositions();
    }
    #endregion

    #region ISupportEncoding Members

    System.Text.Encoding ISupportEncoding.Encoding
    {
        get
        {
            if (this.textEncoding == null)
                return this.GetDefaultEncoding();
            return this.textEncoding;
        }
        set
        {
            this.textEncoding = value;
        }
    }

    #endregion
}
