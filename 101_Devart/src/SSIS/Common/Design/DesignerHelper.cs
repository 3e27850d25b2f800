/*
 * Static helpers that let design-time editors reach SSIS pipeline objects from a property grid's
 * ITypeDescriptorContext. Three getters find the designer host, the component metadata and the
 * pipeline object; for a context instance whose type is named PipelinePropertiesWrapper, they read
 * its fields by reflection. Every reflective step swallows its exceptions, so callers must handle
 * a null result. The connection helpers then use that metadata with a package's Connections: one
 * finds the manager behind the first runtime connection, one binds every runtime connection to its
 * manager, and one detaches them all again.
 */
using System;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Reflection;
using System.Data.Common;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common.Design
{
	internal class DesignerHelper
	{
		#region Properties

		/// <summary>
		/// The host comes from the container or, failing that, from the context's service provider;
		/// a PipelinePropertiesWrapper instance then replaces it with the host from its private
		/// pipelineDesigner field, keeping the earlier value if reflection fails.
		/// </summary>
		public static IDesignerHost GetDesignerHost(ITypeDescriptorContext context)
		{
			IDesignerHost designerHost = context.Container as IDesignerHost;
			if (designerHost == null)
				designerHost = (IDesignerHost)context.GetService(typeof(IDesignerHost));
			if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
				try
				{
					object pip = context.Instance.GetType().InvokeMember("pipelineDesigner", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, context.Instance, new object[] { });
					designerHost = (IDesignerHost)pip.GetType().InvokeMember("GetService", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, pip, new object[] { typeof(IDesignerHost) });
				}
				catch
				{ }
			return designerHost;
		}

		/// <summary>
		/// Tries sources in order and stops at the first non-null metadata: the wrapper's private
		/// metadata field, otherwise the instance's own DtsComponentMetadata when it is an
		/// IComponent, then that property on its BrowsableObject, then on its SelectedObject; null
		/// if all fail.
		/// </summary>
		public static IDTSComponentMetaData100 GetComponentMetadata(ITypeDescriptorContext context)
		{
			IDTSComponentMetaData100 metaData = null;
			if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
				try
				{
					metaData = (IDTSComponentMetaData100)context.Instance.GetType().InvokeMember("metadata", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, context.Instance, new object[] { });
				}
				catch
				{ }
			else
			{
				if (context.Instance is IComponent)
					try
					{
						metaData = (IDTSComponentMetaData100)context.Instance.GetType().InvokeMember("DtsComponentMetadata", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, context.Instance, new object[] { });
					}
					catch { }
				if (metaData == null)
					try
					{
						object control = context.Instance.GetType().InvokeMember("BrowsableObject", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, context.Instance, new object[] { });
						if (control != null)
							metaData = (IDTSComponentMetaData100)control.GetType().InvokeMember("DtsComponentMetadata", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, control, new object[] { });
					}
					catch { }
				if (metaData == null)
					try
					{
						object control = context.Instance.GetType().InvokeMember("SelectedObject", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, context.Instance, new object[] { });
						if (control != null)
							metaData = (IDTSComponentMetaData100)control.GetType().InvokeMember("DtsComponentMetadata", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, control, new object[] { });
					}
					catch { }
			}
			return metaData;
		}

		public static string GetPropertyName(ITypeDescriptorContext context)
		{
			return context.PropertyDescriptor.Name;
		}

		/// <summary>
		/// Only a PipelinePropertiesWrapper instance yields an object, read from its private
		/// pipelineObject field; any other instance returns null.
		/// </summary>
		public static IDTSObject100 GetPipelineObject(ITypeDescriptorContext context)
		{
			IDTSObject100 pipelineObject = null;
			if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
				try
				{
					pipelineObject = (IDTSObject100)context.Instance.GetType().InvokeMember("pipelineObject", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, context.Instance, new object[] { });
				}
				catch { }
			return pipelineObject;
		}

		#endregion // Properties

		/// <summary>
		/// Looks only at the first runtime connection and returns null when there is none, its
		/// manager ID is empty, or the ID is not in the given connections.
		/// </summary>
		public static ConnectionManager GetConnectionManager(IDTSComponentMetaData100 metaData, Connections connections)
		{
			ConnectionManager connectionManager = null;
			if (metaData.RuntimeConnectionCollection.Count > 0)
			{
				IDTSRuntimeConnection100 runtimeConnection = metaData.RuntimeConnectionCollection[0];
				if (!string.IsNullOrEmpty(runtimeConnection.ConnectionManagerID) && connections.Contains(runtimeConnection.ConnectionManagerID))
					connectionManager = connections[runtimeConnection.ConnectionManagerID];
			}

			return connectionManager;
		}

		/// <summary>
		/// Binds every runtime connection that names a manager ID to that manager, wrapped by
		/// DtsConvert.GetExtendedInterface into the interface the runtime connection expects;
		/// connections with no ID are skipped.
		/// </summary>
		public static void AssignConnectionManagers(IDTSComponentMetaData100 metaData, Connections connections)
		{
			foreach (IDTSRuntimeConnection100 rc in metaData.RuntimeConnectionCollection)
			{
				if (string.IsNullOrEmpty(rc.ConnectionManagerID))
					continue;
				ConnectionManager connectionManager = connections[rc.ConnectionManagerID];
				rc.ConnectionManager = DtsConvert.GetExtendedInterface(connectionManager);
			}
		}

		/// <summary>
		/// Detaches the managers bound by AssignConnectionManagers.
		/// </summary>
		public static void ClearConnectionManagers(IDTSComponentMetaData100 metaData)
		{
			foreach (IDTSRuntimeConnection100 rc in metaData.RuntimeConnectionCollection)
			{
				rc.ConnectionManager = null;
			}
		}
	}
}
