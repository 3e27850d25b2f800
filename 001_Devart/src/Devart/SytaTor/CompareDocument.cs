/*
 * Hosts a schema or data comparison as a shell document with a single "Compare" view. The schema
 * flag given to the constructor picks which control fills that view. Loading from a file is
 * deferred: Load records the path, and the control reads it on the next activation, after which
 * the modified flag is cleared. Saving and starting a comparison are handed to the control, while
 * the document keeps its own name, file name and modified flag. Closing asks the user to confirm
 * while a comparison is running, and OnClose cancels the comparer and drops it.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using Devart.Common;
using Devart.Data.Schema;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.Document;

namespace Devart.SytaTor {

  public class CompareDocument : Document, IPersistFileFormat {

    /// <summary>
    /// Created in the constructor as a schema or data compare control; the Comparer property,
    /// loading, saving and StartCompare all go through it.
    /// </summary>
    private ICompareControl control;
    /// <summary>
    /// Path waiting to be loaded; set by Load and cleared by OnActivate just before the control
    /// reads it, so each path is read at most once even if loading throws.
    /// </summary>
    private string openingFromFile;

    private readonly Guid provider;
    private bool isSchema;

    private bool modified;

    #region Constructor.

    public CompareDocument(string moniker, bool schema, Guid provider, IHierarchy hierarchy, INode item) :
      base(hierarchy, item, "Compare") {

      isSchema = schema;
      fileName = moniker;
      this.provider = provider;
      Name = moniker;

      views.Add(new DocumentView("Compare", SR.Design, "Compare", "Comparer", 0, 0));

      // Exactly one of the two controls is built, chosen by the schema flag.
      if (schema)
        control = new SchemaCompareControl(this);
      if(!schema)
        control = new DataCompareControl(this);
      
      if(control != null)
        control.Initialize(this);

      ((DocumentView)(views["Compare"])).Control = control;
      initialView = "Compare";
      views["Compare"].Visible = true;
    }

    #endregion

    #region Properties

    public Comparer Comparer {
      get { return control.Comparer; }
      set { control.Comparer = value; }
    }

    public Guid Provider {
      get { return provider; }
    }

    public override int ImageId {
      get {
        return isSchema
          ? (int)ImageIndex.Sc_Schema_Compare
          : (int)ImageIndex.Sc_Data_Compare;
      }
    }

    public override bool Modified {
      get { return modified; }
    }

    public override bool CanRedo {
      get { return false; }
    }

    public override bool CanUndo {
      get { return false; }
    }

    #endregion

    #region Methods

    public override void GetFormatList(IList formatList, ref int currentFormatIndex) {
      formatList.Insert(0, isSchema 
        ? GlossaryRes.ScompFileFilter 
        : GlossaryRes.DcompFileFilter);
    }

    public override void OnClose() {
      base.OnClose();
      if (Comparer != null && Comparer.IsRunning)
        Comparer.Cancel();

      Comparer = null;
    }

    public override void OnClosing(ref SaveOptions saveOptions) {
      base.OnClosing(ref saveOptions);

      // Confirmation is skipped when the shell's IdeType is "BDS"; if the user declines,
      // OperationAbortedException is thrown out of OnClosing.
      if (ServiceManager.Shell.IdeType != "BDS" && Comparer != null && Comparer.IsRunning) {
        if (!ServiceManager.Messages.AskQuestion(null, SR.CompareDocument_AskStopOperation))
          throw new OperationAbortedException();
      }
    }

    public override void Load(string moniker) {
      IsNew = false;
      this.openingFromFile = moniker;
      Name = Path.GetFileName(moniker);
      // Without a window yet, the file is read on the first later OnActivate instead.
      if (Window != null)
        OnActivate();
    }

    public override void OnActivate() {
      bool loaded = false;
      base.OnActivate();

      if (openingFromFile != null) {
        try {
          string moniker = openingFromFile;
          openingFromFile = null;
          loaded = control.LoadFromFile(moniker);
        }
        finally {
          // Modified is cleared only after a successful load; a false result or an exception
          // leaves the flag as it was.
          if (loaded)
            SetModified(false);
        }
      }
    }

    public override void Save(string targetFilePath, int formatIndex, bool saveCopy) {
      // A null or empty target path falls back to the current file name.
      if (targetFilePath == null || targetFilePath.Length == 0)
        targetFilePath = fileName;

      control.SaveToFile(targetFilePath);
      // A copy save writes the file but leaves the document's name, path, new and modified state
      // unchanged.
      if (saveCopy)
        return;

      Name = Path.GetFileName(targetFilePath);
      FileName = targetFilePath;
      isNew = false;
      SetModified(false);
    }

    public void StartCompare() {
      control.ComparerStart(false);
    }

    public void StartCompare(SchemaComparer comparer) {
      SetModified(true);
      // The document counts as new when its FileName does not exist on disk, for example a
      // comparison that has never been saved.
      IsNew = !File.Exists(FileName);
      Comparer = comparer;
      control.ComparerStart(false);
    }

    #endregion

    #region Protected methods

    public override void SetModified(bool modified) {
      // The base is notified only on an actual change, so repeated calls with the same value do
      // nothing.
      if (this.modified == modified) return;

      this.modified = modified;
      base.SetModified(this.modified);
    }

    #endregion

  }
}
