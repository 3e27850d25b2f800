/*
 * Plugs custom helpers into the XML layout serializer. On save, Size properties recognized by
 * ScaledPropertyHelper are divided by the current display scale factor, so the layout is stored
 * unscaled. Every other property is written by the base helper.
 */
using System.ComponentModel;
using System.Drawing;
using Devart.Shell.Common.Utils;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class ExtendedXtraSerializer : XmlXtraSerializer
  {
    #region XtraSerializer overrides

    protected override DeserializeHelper CreateDeserializeHelper(object obj, bool restoreLayoutFromXml)
    {
      return new ExtendedDeserializeHelper(obj, restoreLayoutFromXml);
    }

    protected override SerializeHelper CreateSerializeHelper(object obj, bool saveLayoutToXml)
    {
      return new ExtendedSerializeHelper(obj);
    }

    #endregion
  }


  internal class ExtendedSerializeHelper : SerializeHelper
  {
    public ExtendedSerializeHelper(object value) : base(value)
    {
    }

    protected override void SerializePropertyAsSimple(XtraPropertyInfoCollection list, object obj, PropertyDescriptor descriptor)
    {
      // The value is cast to Size, so ScaledPropertyHelper must report only Size-typed properties
      // here.
      if (ScaledPropertyHelper.CheckPropertyFound(obj, descriptor.Name))
      {
        Size value = (Size)descriptor.GetValue(obj);
        // Both dimensions are unscaled; e.g. width 300 at ScaleFactor 1.5 is saved as 200.
        value.Width = (int)(value.Width / WinUtils.ScaleFactor);
        // The int cast truncates toward zero, so a height of 301 at scale 1.5 becomes 200.
        value.Height = (int)(value.Height / WinUtils.ScaleFactor);

        XtraPropertyInfo info = CreateXtraPropertyInfo(descriptor, value, false);
        list.Add(info);
      }
      else
      {
        base.SerializePropertyAsSimple(list, obj, descriptor);
      }
    }
  }
}
