/*
 * Restores a DevExpress dock layout but skips DockPanel's image index, text, header and tab text,
 * so saved layout data does not overwrite them.
 */
using System.ComponentModel;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;

namespace Devart.Shell.Studio {
    class DockLayoutSerializationContext: SerializationContext {
        protected override bool CanDeserializeProperty(object obj, PropertyDescriptor property) {
            // The match is by simple type name only; a null property goes straight to the base
            // check.
            if (property != null && property.ComponentType.Name == "DockPanel") {
                if (property.Name == "ImageIndex" || property.Name == "Text" || property.Name == "Header" || property.Name == "TabText") {
                    return false;
                }
            }
            return base.CanDeserializeProperty(obj, property);
        }
    }
}
