/*
 * Gives SSIS design-time code access to pipeline metadata, designer services and package
 * connection managers. The connection helpers match each runtime connection's ConnectionManagerID
 * against the package's Connections, binding matches to their extended interface or clearing every
 * binding. The context helpers unwrap a property grid's TypeDescriptorContext: for an instance of
 * a type named PipelinePropertiesWrapper they read non-public fields by reflection, and otherwise
 * they probe public properties. Every reflective lookup swallows its exceptions, so a failed
 * lookup yields null or keeps an earlier result instead of throwing.
 */
using System;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Design;
using System.Reflection;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace Devart.SSIS.Common.Design
{
  class PipelineDesignHelper // Based on Microsoft.SqlServer.Dts.Design.PipelineProperties : CommonProperties
  {
    #region Static methods

    /// <summary>
    /// static logic by Microsoft.SqlServer.Dts.Design.PipelineProperties
    /// </summary>
    /// <param name="metaData">pipeline component wrapper</param>
    /// <param name="cmts">SSIS package connections</param>
    public static ConnectionManager GetRuntimeConnectionManager(IDTSComponentMetaData100 metaData, Connections cmts)
    {
      ConnectionManager connMgr = null;
      // Only the first runtime connection is consulted; the result is null when there is none,
      // when its ID is empty, or when the package has no connection manager with that ID.
      if (metaData.RuntimeConnectionCollection.Count > 0)
      {
        IDTSRuntimeConnection100 con = metaData.RuntimeConnectionCollection[0];
        if (!string.IsNullOrEmpty(con.ConnectionManagerID) && cmts.Contains(con.ConnectionManagerID))
        {
          connMgr = cmts[con.ConnectionManagerID];
        }
      }
      return connMgr;
    }

    /// <summary>
    /// static logic by Microsoft.SqlServer.Dts.Design.PipelineProperties
    /// </summary>
    /// <param name="metaData">pipeline component wrapper</param>
    /// <param name="cmts">SSIS package connections</param>
    public static void BindRuntimeConnections(IDTSComponentMetaData100 metaData, Connections cmts)
    {
      foreach (IDTSRuntimeConnection100 runtimeConnection in metaData.RuntimeConnectionCollection)
      {
        string id = runtimeConnection.ConnectionManagerID;
        if (!string.IsNullOrEmpty(id) && cmts.Contains(id))
        {
          // As in GetRuntimeConnectionManager, an ID that is not present in the package
          // is skipped.
          ConnectionManager cm = cmts[id];
          // The runtime connection receives the extended interface from DtsConvert, not the
          // managed ConnectionManager object.
          runtimeConnection.ConnectionManager = DtsConvert.GetExtendedInterface(cm);
        }
      }
    }

    /// <summary>
    /// static logic by Microsoft.SqlServer.Dts.Design.PipelineProperties
    /// </summary>
    /// <param name="metaData">pipeline component wrapper</param>
    public static void ClearRuntimeConnections(IDTSComponentMetaData100 metaData)
    {
      // Every runtime connection is detached, whatever its ID.
      foreach (IDTSRuntimeConnection100 runtimeConnection in metaData.RuntimeConnectionCollection)
        runtimeConnection.ConnectionManager = null;
    }

    /// <summary>
    /// Returns designer host form TypeDescriptorContext instance
    /// </summary>
    /// <param name="context">PMProperty TypeDescriptorContext</param>
    /// <returns>designer host</returns>
    public static IDesignerHost GetDesignerHost(ITypeDescriptorContext context)
    {
      // The container is tried first and the context's service provider second; for a
      // PipelinePropertiesWrapper instance, a host from the designer in its non-public
      // pipelineDesigner field replaces both.
      IDesignerHost designerHost = context.Container as IDesignerHost;
      if (designerHost == null)
        designerHost = (IDesignerHost)context.GetService(typeof(IDesignerHost));
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          // If the field read or the GetService call fails, or the field is null, the empty catch
          // keeps the host found above.
          object val = context.Instance.GetType().InvokeMember("pipelineDesigner",
              BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null,
              context.Instance, new object[] { });
          designerHost = (IDesignerHost)val.GetType().InvokeMember("GetService", 
            BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
              null, val, new object[] { typeof(IDesignerHost) });
        }
        catch { }
      }
      return designerHost;
    }

    /// <summary>
    /// Returns pipeline component wrapper form TypeDescriptorContext instance
    /// </summary>
    /// <param name="context">PMProperty TypeDescriptorContext</param>
    /// <returns>pipeline component wrapper</returns>
    public static IDTSComponentMetaData100 GetComponentMetadata(ITypeDescriptorContext context)
    {
      IDTSComponentMetaData100 metaData = null;
      // A wrapper exposes the metadata in its non-public metadata field; any failure there leaves
      // null, with no fallback to the other lookups.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          metaData =
          (IDTSComponentMetaData100)context.Instance.GetType().InvokeMember("metadata",
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
            null, context.Instance, new object[] { });
        }
        catch { }
      }
      else
      {
        // Other instances are tried in turn: an IComponent's own DtsComponentMetadata, then the
        // DtsComponentMetadata of its BrowsableObject, then that of its SelectedObject; each step
        // runs only while nothing has been found.
        if (context.Instance is IComponent)
        {
          try
          {
            metaData = (IDTSComponentMetaData100)context.Instance.GetType().InvokeMember("DtsComponentMetadata",
              BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
              null, context.Instance, new object[] { });
          }
          catch { }
        }

        if (metaData == null)
        {
          try
          {
            object val = context.Instance.GetType().InvokeMember("BrowsableObject",
            BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
            null, context.Instance, new object[] { });
            // A null BrowsableObject skips the second call, so the search moves on to
            // SelectedObject.
            if (val != null)
              metaData = (IDTSComponentMetaData100)val.GetType().InvokeMember("DtsComponentMetadata",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
                null, val, new object[] { });
          }
          catch { }
        }

        if (metaData == null)
        {
          try
          {
            object val = context.Instance.GetType().InvokeMember("SelectedObject",
            BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
            null, context.Instance, new object[] { });
            if (val != null)
              metaData = (IDTSComponentMetaData100)val.GetType().InvokeMember("DtsComponentMetadata",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty,
                null, val, new object[] { });
          }
          catch { }
        }
      }
      return metaData;
    }

    /// <summary>
    /// Returns component property name form TypeDescriptorContext instance
    /// </summary>
    /// <param name="context">PMProperty TypeDescriptorContext</param>
    /// <returns>component property name</returns>
    public static string GetPropertyName(ITypeDescriptorContext context)
    {
      return context.PropertyDescriptor.Name;
    }

    /// <summary>
    /// Unwrap pipeline pipeline wrapper form TypeDescriptorContext instance
    /// </summary>
    /// <param name="context">PMProperty TypeDescriptorContext</param>
    /// <returns>pipeline object</returns>
    public static IDTSObject100 GetPipelineObject(ITypeDescriptorContext context)
    {
      IDTSObject100 pipelineObject = null;
      // Only a PipelinePropertiesWrapper instance is unwrapped, through its non-public
      // pipelineObject field; any other instance, or a failed read, gives null.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          pipelineObject = (IDTSObject100)context.Instance.GetType().InvokeMember("pipelineObject",
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null,
            context.Instance, new object[] { });
        }
        catch { }
      }
      return pipelineObject;
    }
    #endregion
  }
}
