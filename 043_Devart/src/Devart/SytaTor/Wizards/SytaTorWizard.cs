/*
 * Base wizard that holds a connection support, an initial object and a list of selected objects,
 * and exposes them through the string-keyed property calls of Wizard. The constructor hooks the
 * connection service, so removing the wizard's connection asks the wizard to close and cancels the
 * removal if it refuses. Balanced Suppress and Resume calls switch that off. In a non-modal
 * wizard, the initial object is unwrapped from tree nodes, filtered and cloned before it is
 * stored. Preview opens the generated script in a new SQL document.
 */
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Wizards;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Devart.SytaTor.Wizards
{
  public abstract class SytaTorWizard : Wizard
  {
    /// <summary>
    /// Counts nested SuppressConnectionTracking calls; OnConnectionRemoving acts only while this is
    /// zero.
    /// </summary>
    private int connectionTrackingSuppressionCounter;
    private object initialObject;
    /// <summary>
    /// Handle returned by DoWhenServiceCreated, disposed together with the wizard.
    /// </summary>
    private readonly IDisposable observeConnectionService;
    private IIocContainer container;
    private IDataConnectionSupport connectionSupport;

    protected SytaTorWizard(IIocContainer container)
    {
      this.Container = container;
      this.SelectedObjects = new List<IDbObject>();
      // The two callbacks attach and detach OnConnectionRemoving, so the handler is tied to the
      // connection service's creation and destruction.
      this.observeConnectionService = ServiceManager.DoWhenServiceCreated<IDataConnectionService>(new Action<IDataConnectionService>(this.OnConnectionServiceCreated), new Action<IDataConnectionService>(this.OnConnectionServiceDestroying));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        this.observeConnectionService.TryDispose();
      base.Dispose(disposing);
    }

    public IIocContainer Container
    {
      get => this.container;
      private set => this.container = value;
    }

    public virtual IDataConnectionSupport ConnectionSupport
    {
      get => this.connectionSupport;
      set => this.connectionSupport = value;
    }

    public virtual bool AllowPreview => false;

    public Guid Provider => this.Container.Id;

    protected virtual bool AllowShowAll => false;

    protected virtual string PreviewDatabase => (string) null;

    protected List<IDbObject> SelectedObjects { get; private set; }

    /// <summary>
    /// True only when an initial object exists, SelectedObjects is empty, and the initial object
    /// resolves to a database object that is not an IDatabase. For example, a single table passed
    /// as InitialObject with no selection gives true.
    /// </summary>
    protected bool SingleObjectSelected
    {
      get
      {
        if (this.InitialObject == null || 0 < this.SelectedObjects.Count)
          return false;
        IDbObject initialDbObject = this.InitialDbObject;
        return initialDbObject != null && !(initialDbObject is IDatabase);
      }
    }

    protected virtual object InitialObject
    {
      get => this.initialObject;
      set
      {
        // Once set, the initial object can only be cleared, never swapped for another non-null
        // value.
        if (this.initialObject != null && value != null)
          throw new ArgumentException("Initial object can be replaced with null only!");
        // Only non-modal wizards normalize the value; a modal wizard stores it exactly as given.
        if (value != null && !this.IsModal)
        {
          IDbObject dbObject = (IDbObject) null;
          // Each list item is unwrapped by FixDbObject and kept if not null. The list is replaced
          // by clones only when at least one item survives, so a list holding only schemas and
          // databases is stored unchanged.
          if (value is IList collection)
          {
            List<IDbObject> objectList = new List<IDbObject>();
            foreach (object item in collection)
            {
              dbObject = SytaTorWizard.FixDbObject(item);
              if (dbObject != null)
                objectList.Add(dbObject);
            }
            if (0 < objectList.Count)
              value = (object) this.CloneDbObjects((IList<IDbObject>) objectList);
          }
          else
          {
            dbObject = SytaTorWizard.FixDbObject(value);
            if (dbObject != null)
            {
              IList<IDbObject> clones = this.CloneDbObjects((IList<IDbObject>) new IDbObject[1]
              {
                dbObject
              });
              // If CloneDbObjects skipped the object, as it does for an IDbDependency, the
              // original value, possibly a tree node, is stored instead.
              if (clones.Count == 1)
                value = (object) clones[0];
            }
          }
        }
        this.initialObject = value;
      }
    }

    protected IDbObject InitialDbObject
    {
      // Accepts either an IDbObject or a tree node whose NodeObject is one; anything else gives
      // null.
      get => this.InitialObject is IDbObject objectA ? objectA : (!(this.InitialObject is IDbObjectNode node) ? (IDbObject) null : node.NodeObject as IDbObject);
    }

    public override bool IsPropertySupported(string propertyName)
    {
      if (base.IsPropertySupported(propertyName))
        return true;
      return propertyName == "ConnectionSupport" || propertyName == "AllowShowAll" || propertyName == "InitialObject" || propertyName == "SelectedObjects";
    }

    public override void SetProperty(string propertyName, object value)
    {
      Tracer.WriteInfoLine("SytaTorWizard: Set property '{0}' = {1}.", propertyName, value);
      if (propertyName == "SchemaType")
        return;
      if (propertyName == "ConnectionSupport")
      {
        this.ConnectionSupport = (IDataConnectionSupport) value;
      }
      else
      {
        if (propertyName == "InitialObject")
        {
          this.InitialObject = value;
          return;
        }
        if (propertyName == "SelectedObjects")
        {
          this.SelectedObjects.Clear();
          // Replaces the list rather than appending to it; a value that is not an
          // ICollection<IDbObject> makes the cast throw.
          this.SelectedObjects.AddRange((IEnumerable<IDbObject>) (ICollection<IDbObject>) value);
        }
        else
          base.SetProperty(propertyName, value);
      }
    }

    public override object GetProperty(string propertyName)
    {
      if (propertyName == "AllowShowAll")
        return (object) this.AllowShowAll;
      if (propertyName == "Modified")
        return (object) this.Modified;
      if (propertyName == "ConnectionSupport")
        return (object) this.ConnectionSupport;
      if (propertyName == "InitialObject")
        return this.InitialObject;
      return propertyName == "SelectedObjects" ? (object) this.SelectedObjects : base.GetProperty(propertyName);
    }

    /// <summary>
    /// Builds the script with GetScriptChanges, which is empty unless a subclass overrides it, and
    /// opens it with the current connection support and PreviewDatabase.
    /// </summary>
    public void Preview() => DocumentUtils.OpenNewSqlDocument(this.GetScriptChanges(), this.ConnectionSupport, this.PreviewDatabase);

    public void SuppressConnectionTracking() => ++this.connectionTrackingSuppressionCounter;

    public void ResumeConnectionTracking()
    {
      // Each call must match an earlier SuppressConnectionTracking; an extra call throws
      // InvalidOperationException.
      --this.connectionTrackingSuppressionCounter;
      if (this.connectionTrackingSuppressionCounter < 0)
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Unwraps tree nodes recursively to their NodeObject and drops objects whose ObjectType is
    /// Schema or Database. Anything that is neither an IDbObject nor a node, including null, gives
    /// null.
    /// </summary>
    private static IDbObject FixDbObject(object obj)
    {
      IDbObject dbObject = obj as IDbObject;
      if (dbObject == null)
      {
        if (obj is IDbObjectNode node)
          return SytaTorWizard.FixDbObject(node.NodeObject);
      }
      else if (dbObject.ObjectType == "Schema" || dbObject.ObjectType == "Database")
        return (IDbObject) null;
      return dbObject;
    }

    /// <summary>
    /// Clones each object with CloneTo(null) and skips IDbDependency entries, so the result can be
    /// shorter than the input, or empty.
    /// </summary>
    protected IList<IDbObject> CloneDbObjects(IList<IDbObject> criteria)
    {
      List<IDbObject> dbObjectList = new List<IDbObject>(criteria.Count);
      for (int index = 0; index < criteria.Count; ++index)
      {
        if (!(criteria[index] is IDbDependency))
          dbObjectList.Add(criteria[index].CloneTo((IDbObject) null));
      }
      return (IList<IDbObject>) dbObjectList;
    }

    protected virtual string GetScriptChanges() => string.Empty;

    protected override WizardForm CreateWizardForm() => (WizardForm) new SytaTorWizardForm();

    /// <summary>
    /// Checks log options only when WriteLog is on. The file name must be non-blank and a valid
    /// path. A bare file name passes, but a name with a directory needs a rooted path to an
    /// existing folder. A missing folder is created only when it equals the DefaultDirectory
    /// property; every other failure shows a warning naming pageCaption and returns false.
    /// </summary>
    protected bool CheckLogOptions(IOptionGroup options, string pageCaption)
    {
      if ((bool) options.GetValue("WriteLog"))
      {
        string str = (string) options.GetValue("LogFileName");
        if (string.IsNullOrWhiteSpace(str))
        {
          ServiceManager.Messages.ShowWarning(this.Window, string.Format((IFormatProvider) CultureInfo.CurrentCulture, UtilsSR.LogDirectoryIsEmpty, (object) pageCaption));
          return false;
        }
        if (!FileUtils.IsFileOrFolderPathValid(str))
        {
          ServiceManager.Messages.ShowWarning(this.Window, string.Format((IFormatProvider) CultureInfo.CurrentCulture, UtilsSR.LogDirectoryPathIsInvalid, (object) pageCaption));
          return false;
        }
        string directoryName = Path.GetDirectoryName(str);
        if (!string.IsNullOrEmpty(directoryName) && (!Path.IsPathRooted(str) || !Directory.Exists(directoryName)))
        {
          if (this.IsPropertySupported("DefaultDirectory"))
          {
            string property = (string) this.GetProperty("DefaultDirectory");
            if (directoryName == property)
            {
              Directory.CreateDirectory(directoryName);
              return true;
            }
          }
          ServiceManager.Messages.ShowWarning(this.Window, string.Format((IFormatProvider) CultureInfo.CurrentCulture, UtilsSR.LogDirectoryNotExists, (object) pageCaption));
          return false;
        }
      }
      return true;
    }

    protected virtual void OnConnectionRemoving(
      object sender,
      ConnectionsRemovingEventArgs e)
    {
      // Acts only when tracking is not suppressed, no handler has cancelled yet, and the removed
      // connections include this wizard's connection; if Close returns false, the removal is
      // cancelled.
      if (this.connectionTrackingSuppressionCounter != 0 || e.Cancel || this.ConnectionSupport == null || !e.Connections.Contains(this.ConnectionSupport.DataConnection))
        return;
      e.Cancel = !this.Close();
    }

    private void OnConnectionServiceCreated(IDataConnectionService connectionService) => connectionService.ConnectionRemoving += new EventHandler<ConnectionsRemovingEventArgs>(this.OnConnectionRemoving);

    private void OnConnectionServiceDestroying(IDataConnectionService connectionService) => connectionService.ConnectionRemoving -= new EventHandler<ConnectionsRemovingEventArgs>(this.OnConnectionRemoving);
  }
}
