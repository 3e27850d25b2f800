/*
 * Serialization context that filters and adjusts properties while a docking layout is read back.
 * DockingSerializeHelper stores the widths of dock panel OriginalSize and FloatSize unscaled, and
 * they are multiplied back up here. NeedsScaling is the shared test both sides use to pick out
 * those properties.
 */
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using Devart.Shell.Common.Utils;
using Devart.Shell.UI.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommandBarInterop
{
    internal class DockingSerializationContext : SerializationContext
    {
        /// <summary>
        /// True only for a DockPanel's OriginalSize or FloatSize. It is never true when the scale
        /// factor is exactly 1, so layouts at that scale pass through untouched.
        /// </summary>
        public static bool NeedsScaling(object component, string propertyName)
        {
            if (WinUtils.ScaleFactor == 1f)
            {
                return false;
            }

            return component is DevExpress.XtraBars.Docking.DockPanel && (string.Equals(propertyName, "OriginalSize", StringComparison.Ordinal) || string.Equals(propertyName, "FloatSize", StringComparison.Ordinal));
        }

        protected override bool CanDeserializeProperty(object obj, PropertyDescriptor property)
        {
            // Components are matched by type name only, so any type named DockPanel qualifies. A
            // null property falls through to the base check.
            if (property?.ComponentType.Name == "DockPanel")
            {
                if (property.Name == "ImageIndex" || property.Name == "Text" || property.Name == "Header" || property.Name == "TabText")
                {
                    return false;
                }
            }

            if (property?.ComponentType.Name == "DockManager")
            {
                if (property.Name == "TopZIndexControls")
                {
                    return false;
                }
            }

            return base.CanDeserializeProperty(obj, property);
        }

        protected override bool CustomDeserializeProperty(DeserializeHelper helper,
                                                          object obj,
                                                          PropertyDescriptor property,
                                                          XtraPropertyInfo info)
        {
            if (NeedsScaling(obj, info.Name))
            {
                // The converter must be set before ValueToObject so the stored value converts into
                // a Size. Only the width is scaled; the height is kept as stored.
                info.SetObjectConverterImpl(helper.ObjectConverterImpl);
                Size size = (Size)info.ValueToObject(property.PropertyType);
                size.Width = WinUtils.Scale(size.Width);
                info.Value = size;
            }

            return base.CustomDeserializeProperty(helper, obj, property, info);
        }
    }
}
