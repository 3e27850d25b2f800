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
    protected abstract string GetProviderName();

    protected abstract string GetProductName();

    protected abstract string GetRegistryKey();

    protected abstract System.Data.DataSet CreateDataSet();
  }
}
