/*
 * Tracks form designer hosts and republishes their component edits as events of the form designer
 * service. RegisterFormDesigner wraps each distinct host in a DesignerHostWatcher, which
 * subscribes to that host's component change service. When a component changes or is removed, the
 * watcher fetches the IFormDesignerService from ServiceManager and calls its OnComponentChanged or
 * OnComponentDeleted. Those methods raise ComponentChanged or ComponentDeleted.
 * UnregisterFormDesigner detaches and drops the watcher.
 */
using System.Collections;
using System.Reflection;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.Utils;

internal abstract class FormDesignerServiceBase : IFormDesignerService
{
	protected ArrayList RegisteredDesigners = new ArrayList();

	public abstract void Unload();
	public abstract IDesignerHost GetDesignerHost();
	public abstract bool AddReference(Assembly assembly);

	public bool CanSerialize
	{
		get { return GetDesignerHost() != null; }
	}

	/// <summary>
	/// When there is a current host, that host's IToolboxService builds the data object. Without a
	/// host, an empty DataObject is returned rather than null, so CanSerialize tells callers
	/// whether the result holds anything.
	/// </summary>
	public IDataObject SerializeToolboxItem(ToolboxItem toolboxItem)
	{
		IDataObject result = null;
		IDesignerHost host = GetDesignerHost();

		if (host != null)
		{
			IToolboxService service = (IToolboxService)host.GetService(typeof(IToolboxService));
			result = (IDataObject)service.SerializeToolboxItem(toolboxItem);
		}
		else
			result = new DataObject();

		return result;
	}

	public virtual void RegisterFormDesigner(IDesignerHost designerHost)
	{
		// Hosts are compared by reference, so registering the same host twice keeps one watcher
		// and one set of handlers.
		foreach (DesignerHostWatcher wrapper in RegisteredDesigners)
			if (wrapper.GetDesignerHost() == designerHost)
				return;
		RegisteredDesigners.Add(new DesignerHostWatcher(designerHost));
	}

	/// <summary>
	/// Removes only the first match; the watcher's handlers are detached from the host's change
	/// service.
	/// </summary>
	public virtual void UnregisterFormDesigner(IDesignerHost designerHost)
	{
		for (int i = 0; i < RegisteredDesigners.Count; ++i)
			if (((DesignerHostWatcher)RegisteredDesigners[i]).GetDesignerHost() == designerHost)
			{
				((DesignerHostWatcher)RegisteredDesigners[i]).Detach();
				RegisteredDesigners.RemoveAt(i);
				return;
			}
	}

	#region Internal events

	public event ComponentChangedEventHandler ComponentChanged;

	public void OnComponentChanged(ComponentChangedEventArgs e)
	{
		if (this.ComponentChanged != null)
			this.ComponentChanged(this, e);
	}

	public event ComponentEventHandler ComponentDeleted;

	public void OnComponentDeleted(ComponentEventArgs e)
	{
		if (this.ComponentDeleted != null)
			this.ComponentDeleted(this, e);
	}

	public event DesignerEventHandler DesignerClosing;

	/// <summary>
	/// Nothing in this class raises DesignerClosing; it fires only when a caller invokes
	/// OnDesignerClosing.
	/// </summary>
	public void OnDesignerClosing(DesignerEventArgs e)
	{
		if (this.DesignerClosing != null)
			this.DesignerClosing(this, e);
	}
	#endregion
}

internal class DesignerHostWatcher
{
	IDesignerHost designerHost;

	public DesignerHostWatcher(IDesignerHost designerHost)
	{
		this.designerHost = designerHost;
		// Subscribing here makes the watcher forward events as soon as it is built; Detach must
		// run before it is dropped, or the host's service keeps calling it.
		IComponentChangeService service = (IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService));
		service.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
		service.ComponentRemoved += new ComponentEventHandler(OnComponentDelete);
	}
	public IDesignerHost GetDesignerHost()
	{
		return designerHost;
	}

	public void Detach()
	{
		IComponentChangeService service = (IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService));
		if (service == null)
			return;
		service.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
		service.ComponentRemoved -= new ComponentEventHandler(OnComponentDelete);
	}

	void OnComponentChanged(object sender, ComponentChangedEventArgs e)
	{
		// Events are passed to the service registered in ServiceManager, not to the instance that
		// created this watcher.
		IFormDesignerService service = ServiceManager.GetService<IFormDesignerService>();
		service.OnComponentChanged(e);
	}

	void OnComponentDelete(object sender, ComponentEventArgs e)
	{
		// The cast means the registered service must derive from FormDesignerServiceBase; any
		// other implementation makes this handler throw InvalidCastException.
		IFormDesignerService service = ServiceManager.GetService<IFormDesignerService>();
		((FormDesignerServiceBase)service).OnComponentDeleted(e);
	}
}
