/*
 * Writes docking layouts, storing dock panel OriginalSize and FloatSize widths divided by the
 * screen scale factor so DockingSerializationContext can rescale them on load.
 */
using DevExpress.Utils.Serializing.Helpers;
using Devart.Shell.Common.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace CommandBarInterop
{
    internal class DockingSerializeHelper : SerializeHelper
    {
        public DockingSerializeHelper(object rootObject)
                : base(rootObject)
        {
        }

        protected override void SerializePropertyAsSimple(XtraPropertyInfoCollection store,
                                                          object obj,
                                                          PropertyDescriptor property)
        {
            if (DockingSerializationContext.NeedsScaling(obj, property.Name))
            {
                Size size = (Size)property.GetValue(obj);
                // Example: at scale 1.5 a width of 301 becomes 200, because the cast truncates the
                // fraction. The early return keeps base from also writing the unadjusted value.
                size.Width = (int)(size.Width / WinUtils.ScaleFactor);
                XtraPropertyInfo info = CreateXtraPropertyInfo(property, size, false);
                ((List<XtraPropertyInfo>)store).Add(info);
                return;
            }

            base.SerializePropertyAsSimple(store, obj, property);
        }
    }
}
