/*
 * Supports SSIS design-time editors by finding the component metadata, designer host and pipeline
 * object behind a property grid context, and by binding or releasing a component's runtime
 * connections against the package's connection managers. When the context's instance is a type
 * named PipelinePropertiesWrapper, values are read from its non-public fields by reflection;
 * otherwise metadata is sought through public properties in a fixed order. Exceptions from these
 * reflection lookups are caught and ignored, leaving null or the value found earlier.
 * TablesListConverter calls BindConnections before its connection work and ClearConnections after
 * it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design;

using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

namespace Devart.SSIS.Common.Design
{
  internal class DesignTimeHelper
  {
    public static ConnectionManager GetConnectionManager(IDTSComponentMetaData100 source, Connections connections)
    {
      ConnectionManager runtimeConnectionManager = null;

      // Only the first runtime connection is consulted. The result is null when there is none,
      // when its manager ID is null or empty, or when connections lacks that ID.
      if (source.RuntimeConnectionCollection.Count > 0)
      {
        IDTSRuntimeConnection100 runtimeConnection = source.RuntimeConnectionCollection[0];

        if (runtimeConnection.ConnectionManagerID != null && runtimeConnection.ConnectionManagerID.Length > 0 && connections.Contains(runtimeConnection.ConnectionManagerID))
          runtimeConnectionManager = connections[runtimeConnection.ConnectionManagerID];
      }

      return runtimeConnectionManager;

    }

    public static void BindConnections(IDTSComponentMetaData100 source, Connections connections)
    {
      // Covers every runtime connection and indexes connections without a Contains check;
      // connections with a null or empty ID are skipped.
      foreach (IDTSRuntimeConnection100 runtimeConnection in source.RuntimeConnectionCollection)
      {

        String connectionManagerID = runtimeConnection.ConnectionManagerID;
        if (!String.IsNullOrEmpty(connectionManagerID))
        {
          ConnectionManager runtimeConnectionManager = connections[connectionManagerID];
          runtimeConnection.ConnectionManager = DtsConvert.GetExtendedInterface(runtimeConnectionManager);
        }
      }
    }

    /// <summary>
    /// Releases all connections against the metadata, to let the user manipulate the outer
    /// project connections collection.
    /// </summary>
    public static void ClearConnections(IDTSComponentMetaData100 source)
    {
      foreach (IDTSRuntimeConnection100 runtimeConnection in source.RuntimeConnectionCollection)
        runtimeConnection.ConnectionManager = null;
    }

    public static IDesignerHost GetDesignerHost(ITypeDescriptorContext context)
    {
      // Tries the context's container first, then the context's service provider.
      IDesignerHost designerHost = context.Container as IDesignerHost;

      if (designerHost == null)
        designerHost = context.GetService(typeof(IDesignerHost)) as IDesignerHost;

      // For a PipelinePropertiesWrapper, the host is instead requested through GetService on its
      // private pipelineDesigner field; if that throws, the value found above is kept.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          object objContext = context.Instance.GetType().InvokeMember("pipelineDesigner",
              BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance, null, context.Instance, new object[] { });

          designerHost = (IDesignerHost)objContext.GetType().InvokeMember("GetService",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, objContext,
                new object[] { typeof(IDesignerHost) });
        }
        catch {}
      }

      return designerHost;
    }

    public static IDTSComponentMetaData100 GetComponentMetadata(ITypeDescriptorContext context)
    {
      IDTSComponentMetaData100 metadata = null;

      // A PipelinePropertiesWrapper exposes the metadata in its private metadata field; a field of
      // any other type gives null through the as cast.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          metadata = context.Instance.GetType().InvokeMember("metadata",
              BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance, null, context.Instance, new object[] { }) as IDTSComponentMetaData100;
        }
        catch {}
      }
      else
      {
        // For other instances, three sources are tried in order, each only while metadata is still
        // null: the instance's own DtsComponentMetadata (components only), then that property on
        // BrowsableObject, then on SelectedObject.
        if (context.Instance is System.ComponentModel.IComponent)
        {
          try 
          {
            metadata = context.Instance.GetType().InvokeMember("DtsComponentMetadata",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, context.Instance, new object[] { }) as IDTSComponentMetaData100;
          }
          catch {}
        }

        if (metadata == null) 
        {
          try 
          {
            object service = context.Instance.GetType().InvokeMember("BrowsableObject",
              BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, context.Instance, new object[] { } );
            if (service != null)
              metadata = service.GetType().InvokeMember("DtsComponentMetadata",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, service, new object[] { }) as IDTSComponentMetaData100;
          }
          catch {}
        }

        if (metadata == null) 
        {
          try
          {
            object service = context.Instance.GetType().InvokeMember("SelectedObject",
              BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, context.Instance, new object[] { });
            if (service != null)
              metadata = service.GetType().InvokeMember("DtsComponentMetadata",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, service, new object[] { }) as IDTSComponentMetaData100;
          }
          catch {}
        }
      }

      return metadata as IDTSComponentMetaData100;
    }

    public static string GetPropertyName(ITypeDescriptorContext context)
    {
      // Throws NullReferenceException if the context has no PropertyDescriptor.
      string property = context.PropertyDescriptor.Name;

      return property;
    }

    public static IDTSObject100 GetPipelineObject(ITypeDescriptorContext context)
    {
      IDTSObject100 dtsObject = null;

      // Only PipelinePropertiesWrapper instances are handled; any other context, or a
      // pipelineObject field that is not an IDTSObject100, yields null.
      if (context.Instance.GetType().Name == "PipelinePropertiesWrapper")
      {
        try
        {
          object objectObject = context.Instance.GetType().InvokeMember("pipelineObject",
              BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance, null, context.Instance, new object[] { });

          dtsObject = objectObject as IDTSObject100;

        }
        catch {}
      }

      return dtsObject;
    }
	}
}
