using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A declaration's named properties: a value and its status for each name set.</summary>
    public class DeclarationProperties : IDeclarationProperties
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, PropertyStatus> statuses = new Dictionary<string, PropertyStatus>();

        public bool IsPropertySupported(string name)
        {
            return GetPropertyStatus(name) == PropertyStatus.Supported;
        }

        /// <summary>The value set under that name, or the type's default when none is.</summary>
        public T GetProperty<T>(string name)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }

        public PropertyStatus GetPropertyStatus(string name)
        {
            PropertyStatus status;
            return statuses.TryGetValue(name, out status) ? status : PropertyStatus.None;
        }

        public void SetProperty(string name, object value)
        {
            values[name] = value;
            statuses[name] = PropertyStatus.Supported;
        }

        public void SetPropertyStatus(string name, PropertyStatus status)
        {
            statuses[name] = status;
        }

        public DeclarationProperties Clone()
        {
            DeclarationProperties clone = new DeclarationProperties();
            foreach (KeyValuePair<string, object> pair in values)
                clone.values[pair.Key] = pair.Value;
            foreach (KeyValuePair<string, PropertyStatus> pair in statuses)
                clone.statuses[pair.Key] = pair.Value;
            return clone;
        }
    }
}
