using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Devart.SSIS.Common.Design
{
  /// <summary>What a property editor of a component takes from the property grid's context: the component's metadata and the designer host.</summary>
  internal static class DesignTimeServices
  {
    public static IDTSComponentMetaData100 GetMetadataFromContext(ITypeDescriptorContext context)
    {
      if (context == null)
        return null;
      return context.Instance as IDTSComponentMetaData100 ?? context.GetService(typeof(IDTSComponentMetaData100)) as IDTSComponentMetaData100;
    }

    public static IDesignerHost GetDesignerHostFromContext(ITypeDescriptorContext context)
    {
      return context == null ? null : context.GetService(typeof(IDesignerHost)) as IDesignerHost;
    }
  }
}
