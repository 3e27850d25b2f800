/*
 * Keeps the database explorer's current connection and hands out its hierarchy window. The
 * constructor restores the connection whose name was saved under DbExplorer/ActiveConnection, and
 * Unload writes the current name back, or an empty string when there is none. The hierarchy
 * control is created on first request, and its DataObjectCreated event is forwarded as this
 * service's own. UpdateCurrentConnection derives the current connection from the nodes selected in
 * that window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;

internal class ExplorerService : IExplorerService
{
	private IToolWindow m_toolWindow = ServiceManager.Windows.FindToolWindow(KnownGuids.IndiaGuid);
	private IDataConnection m_currentConnection;
	private Devart.SytaTor.HierarchyWindowControl m_infoBar;

	public ExplorerService()
	{
		// load the saved CurrentConnection
		string name = ServiceManager.Options.GetValue("DbExplorer", "ActiveConnection") as string;
		if (!string.IsNullOrEmpty(name))
		{
			// Only the first connection with a matching name is taken; if none matches,
			// CurrentConnection stays null. No handler can be attached during construction, so
			// this restore raises no event.
			foreach (IDataConnection con in ServiceManager.GetService<IDataConnectionService>())
				if (con.Name == name)
				{
					this.CurrentConnection = con;
					break;
				}
		}
	}

	public IDataConnection CurrentConnection
	{
		get { return m_currentConnection; }
		set
		{
			// Assigning the same connection again raises no CurrentConnectionChanged.
			if (m_currentConnection != value)
			{
				m_currentConnection = value;
				if (CurrentConnectionChanged != null)
					CurrentConnectionChanged(this, CurrentConnection);
			}
		}
	}

	public IHierarchyWindow HierarchyWindow
	{
		get { GetToolWindowControl(); return m_infoBar.GetHierarchyWindow(); }
	}

	public IWindow Window
	{
		get { return m_toolWindow; }
	}

	internal IToolWindowControl GetToolWindowControl()
	{
		// The control is created once and reused, so the forwarding handler is attached only once
		// per control.
		if (m_infoBar == null)
		{
			this.m_infoBar = new Devart.SytaTor.HierarchyWindowControl(this);
			m_infoBar.GetHierarchyWindow().DataObjectCreated += new DataObjectCreatedEventHandler(OnDataObjectCreated);
		}

		return m_infoBar;
	}

	/// <summary>
	///  update the CurrentConnection property
	/// </summary>
	internal void UpdateCurrentConnection()
	{
		// if selection contains only one connection node
		IList<IDataConnection> connections = GetConnectionsFromSelection(this.HierarchyWindow);
		// Several selected nodes under one connection count as one. For example, a table and a
		// view of connection A give A; nodes under A and B, or no connection node, give null.
		if (connections.Count == 1)
			this.CurrentConnection = connections[0];
		else
			this.CurrentConnection = null;
	}

	internal static IList<IDataConnection> GetConnectionsFromSelection(IHierarchyWindow window)
	{
		List<IDataConnection> connections = new List<IDataConnection>();
		foreach (INode node in window.SelectedNodes)
		{
			// get the DataConnection parent node
			IDataConnection connection = window.GetTopLevelNode(node) as IDataConnection;
			if (connection != null && !connections.Contains(connection))
				connections.Add(connection);
		}
		return connections;
	}

	public void Unload()
	{
		this.SaveSettings();
		// Dropping the control means the next HierarchyWindow access builds a new one.
		this.m_infoBar = null;
	}

	#region Events
	public event DataObjectCreatedEventHandler DataObjectCreated;

	public event ConnectionEventHandler CurrentConnectionChanged;

	private void OnDataObjectCreated(IHierarchy sender, DataObjectCreatedArgs e)
	{
		if (DataObjectCreated != null)
			DataObjectCreated(sender, e);
	}
	#endregion
	#region Private methods
	private void SaveSettings()
	{
		// save the CurrentConnection
		ServiceManager.Options.SetValue("DbExplorer", "ActiveConnection", this.CurrentConnection == null ? string.Empty : this.CurrentConnection.Name);
	}

	#endregion
}
