using System;
using System.Drawing.Design;

namespace Devart.Common
{
  /// <summary>The toolbox item of a provider's data set.</summary>
  internal class NDataSetToolboxItem : ToolboxItem
  {
    public NDataSetToolboxItem(Type type)
      : base(type)
    {
    }
  }
}
