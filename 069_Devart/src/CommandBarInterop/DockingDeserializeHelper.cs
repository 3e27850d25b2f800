/*
 * Deserializes docking layouts through DockingSerializationContext, so restored dock panels get
 * their sizes rescaled and certain properties skipped.
 */
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;

namespace CommandBarInterop
{
    internal class DockingDeserializeHelper : DeserializeHelper
    {
        public DockingDeserializeHelper(object rootObject, bool useRootObject)
                : base(rootObject, useRootObject, null)
        {
        }

        protected override SerializationContext CreateSerializationContext()
        {
            return new DockingSerializationContext();
        }
    }
}
