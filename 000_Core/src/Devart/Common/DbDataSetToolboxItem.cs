using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;

namespace Devart.Common
{
  /// <summary>
  /// The toolbox item of a provider's data set (SQLiteDataSetProvider derives from it): dropping
  /// it on a designer creates the provider's data set and adds it to the designer's container.
  /// </summary>
  [Serializable]
  internal abstract class DbDataSetToolboxItem : ToolboxItem
  {
    protected DbDataSetToolboxItem()
    {
    }

    protected DbDataSetToolboxItem(Type toolType)
      : base(toolType)
    {
    }

    protected abstract string BaseToolboxItemName { get; }

    protected abstract string BaseToolboxItemWebName { get; }

    protected abstract string BaseToolboxItemBaseKey { get; }

    /// <summary>A new data set of the provider.</summary>
    protected abstract DataSet GetInstance();

    protected override IComponent[] CreateComponentsCore(IDesignerHost host)
    {
      DataSet dataSet = GetInstance();
      if (host != null)
        host.Container.Add(dataSet);
      return new IComponent[] { dataSet };
    }
  }
}
