using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>The toolbox item base of 083's Db2DataSetComponent: DbDataSetToolboxItem under the names it overrides.</summary>
  [Serializable]
  internal abstract class DataSetComponentBase : DbDataSetToolboxItem
  {
    protected DataSetComponentBase()
    {
    }

    protected DataSetComponentBase(Type toolType)
      : base(toolType)
    {
    }

    protected abstract string GetProductName();
    protected abstract string GetDescription();
    protected abstract string GetRegistryKey();
    protected abstract DataSet CreateDataSet();

    protected override string BaseToolboxItemName { get { return GetProductName(); } }
    protected override string BaseToolboxItemWebName { get { return GetDescription(); } }
    protected override string BaseToolboxItemBaseKey { get { return GetRegistryKey(); } }
    protected override DataSet GetInstance() { return CreateDataSet(); }
  }
}
