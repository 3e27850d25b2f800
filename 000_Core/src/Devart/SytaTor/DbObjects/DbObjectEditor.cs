using System;
using Devart.Shell;
using Devart.SytaTor.Security;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// Edits one database object through its pages: the pages change a local copy of the object
  /// (LocalObject); the DDL that brings the server to the copy is the copy's alter script against
  /// the object given (or its create script for an object not created yet), and applying runs it on
  /// the object's connection.
  /// </summary>
  public class DbObjectEditor
  {
    protected EditorPageInfoCollection editorPages = new EditorPageInfoCollection();
    protected DbObject dbObject;
    protected DbObject localObject;
    private IEditorPage activeEditorPage;

    public DbObjectEditor()
    {
      editorPages.Add(new EditorPageInfo("General", "General", ContextName, string.Empty, -1, null, null));
    }

    public event EventHandler DbObjectChanged;

    public event EventHandler ActiveEditorPageChanged;

    public EditorPageInfoCollection EditorPages
    {
      get { return editorPages; }
    }

    /// <summary>The shortcut context of the editor's pages.</summary>
    public virtual string ContextName
    {
      get { return null; }
    }

    public IDbObjectDocument Document { get; private set; }

    /// <summary>True while the editor fills its pages from an object.</summary>
    public bool Loading { get; private set; }

    /// <summary>True when a page changed the local copy since it was loaded or applied.</summary>
    public bool IsModified { get; private set; }

    public DbObject LocalObject
    {
      get { return localObject; }
    }

    public IEditorPage ActiveEditorPage
    {
      get { return activeEditorPage; }
      set
      {
        if (activeEditorPage == value)
          return;
        activeEditorPage = value;
        EventHandler handler = ActiveEditorPageChanged;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
    }

    /// <summary>The object as it was given to the editor (as it stands on the server).</summary>
    public DbObject GetDbObject()
    {
      return dbObject;
    }

    public virtual void Initialize(IDbObject dbObject, IDbObjectDocument document)
    {
      this.dbObject = (DbObject)dbObject;
      Document = document;
      ReloadLocalObject();
    }

    /// <summary>Drops the edits: the local copy is taken again from the object.</summary>
    public virtual void RejectChanges()
    {
      ReloadLocalObject();
    }

    public virtual void Reload(IDbObject dbObject, bool reDescribe)
    {
      if (reDescribe)
        dbObject.Describe(true);
      Initialize(dbObject, Document);
    }

    private void ReloadLocalObject()
    {
      Loading = true;
      try
      {
        localObject = (DbObject)dbObject.CloneTo(null);
        foreach (EditorPageInfo info in editorPages)
          LoadToControlsPage(localObject, info.EditorPage, false);
      }
      finally
      {
        Loading = false;
      }
      IsModified = false;
    }

    /// <summary>Makes the page of the given key, when not made yet.</summary>
    public void LoadEditorPage(string key)
    {
      EditorPageInfo info = editorPages[key];
      if (info.EditorPage != null)
        return;
      IEditorPage page = (IEditorPage)Activator.CreateInstance(info.EditorPageType, true);
      page.Editor = this;
      EditorPage editorPage = page as EditorPage;
      if (editorPage != null && editorPage.HelpKeyword == null)
        editorPage.HelpKeyword = info.HelpKeyword;
      info.EditorPage = page;
    }

    /// <summary>Shows the given object (the local copy when null) on the page of the given key.</summary>
    public void LoadEditorPage(DbObject dbObject, string key)
    {
      Loading = true;
      try
      {
        LoadToControlsPage(dbObject ?? localObject, editorPages[key].EditorPage, true);
      }
      finally
      {
        Loading = false;
      }
    }

    /// <summary>Fills a page from the object; a page not made yet is skipped.</summary>
    protected virtual void LoadToControlsPage(DbObject obj, IEditorPage page, bool force)
    {
      if (page != null)
        page.LoadToControls(obj);
    }

    /// <summary>Called by a page that changed the local copy.</summary>
    public void OnDbObjectChanged()
    {
      if (Loading)
        return;
      IsModified = true;
      EventHandler handler = DbObjectChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>The options the create script is made with: the minimal ones for the script run on the server.</summary>
    protected virtual IOptionGroup GetScriptOptions(bool toUpdateDatabase)
    {
      return null;
    }

    /// <summary>The script that creates the object as edited.</summary>
    public virtual string GetCurrentDdlText(bool toUpdateDatabase)
    {
      return localObject.GetDdlText(GetScriptOptions(toUpdateDatabase));
    }

    /// <summary>The script that brings the object on the server to the edited copy.</summary>
    public virtual string GetCurrentAlterText(bool toUpdateDatabase)
    {
      if (dbObject.IsNotCreated)
        return GetCurrentDdlText(toUpdateDatabase);
      return localObject.GetAlterText(dbObject, GetScriptOptions(toUpdateDatabase));
    }

    /// <summary>Asks the user to run the changes on the server; true when there is nothing to run.</summary>
    public virtual bool ConfirmApplyChanges()
    {
      string script = GetCurrentAlterText(true);
      if (string.IsNullOrEmpty(script))
        return true;
      return ServiceManager.Messages.AskQuestion(null, script, SecurityManagerRes.DbObjectEditor_ApplyChanges_Caption);
    }

    /// <summary>Runs the alter (or create) script on the object's connection and takes the copy as the object.</summary>
    public virtual ApplyChangesResult ApplyChanges()
    {
      foreach (EditorPageInfo info in editorPages)
        if (info.EditorPage != null)
          info.EditorPage.BeforeApplyChanges();
      string script = GetCurrentAlterText(true);
      if (!string.IsNullOrEmpty(script))
        dbObject.ConnectionSupport.ExecuteNonQuery(script);
      localObject.CloneTo(dbObject);
      IsModified = false;
      foreach (EditorPageInfo info in editorPages)
        if (info.EditorPage != null)
          info.EditorPage.AfterApplyChanges();
      return ApplyChangesResult.Success;
    }
  }
}
