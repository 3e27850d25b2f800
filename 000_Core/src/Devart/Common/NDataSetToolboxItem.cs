using System;
using System.Data.Common;
using System.Data;
using System.Drawing.Design;

namespace Devart.Common
{
  /// <summary>The toolbox item of a provider's data set.</summary>
  internal abstract class NDataSetToolboxItem : ToolboxItem
  {
    protected NDataSetToolboxItem(Type type)
      : base(type)
    {
    }

    /// <summary>For a toolbox item read back from its serialized state (Deserialize fills it).</summary>
    protected NDataSetToolboxItem()
    {
    }
    protected abstract string GetProviderName();

    protected abstract string GetProductName();

    protected abstract string GetRegistryKey();

    protected abstract System.Data.DataSet CreateDataSet();
  }
}
