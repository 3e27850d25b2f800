using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Devart.Data
{
  internal class ProductInfo
  {
    public const string Version = "5.0.1441.0";

    public ProductInfo()
    {
    }
  }

  [Serializable]
  internal class DataToolboxItem : ToolboxItem
  {
    public DataToolboxItem() : base(typeof(DB2CommandProvider))
    {
    }

    public DataToolboxItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(typeof(DB2CommandProvider))
    {
      Deserialize(info, context);
    }
  }
}
