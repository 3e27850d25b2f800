/*
 * Stores named generation options as objects under string keys, and callers read them back with a
 * typed cast. Clone gives a consumer its own map, so later SetValue calls on one copy leave the
 * other unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.SytaTor.ZalbeLia
{
    public class GenerationSettings : ICloneable
    {
        private Dictionary<string, object> settings = new Dictionary<string, object>();

        public T GetValue<T>(string setting)
        {
            Guard.ArgumentNotNullOrEmpty(setting, "setting");
            object value;
            // A missing key throws here, so required settings fail at once. A key that holds the
            // wrong type still fails at the cast.
            if (!settings.TryGetValue(setting, out value))
                throw new InvalidOperationException();
            return (T)value;
        }

        public T GetValueOrDefault<T>(string setting)
        {
            Guard.ArgumentNotNullOrEmpty(setting, "setting");
            object value;
            // Only an absent key gives default(T), for example false for bool. A value of another
            // type still throws at the cast.
            if (!settings.TryGetValue(setting, out value))
                return default(T);
            return (T)value;
        }

        public void SetValue(string setting, object value)
        {
            Guard.ArgumentNotNullOrEmpty(setting, "setting");
            settings[setting] = value;
        }

        public object this[string setting]
        {
            get { return GetValue<object>(setting); }
            set { SetValue(setting, value); }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var current in settings)
            {
                builder.AppendLine(current.Key + " = " + current.Value);
            }
            return builder.ToString();
        }

        public object Clone()
        {
            GenerationSettings copy = new GenerationSettings();
            // The map is copied but its values are shared, so a mutable object stored as a value
            // is seen through both copies.
            copy.settings = new Dictionary<string, object>(settings);
            return copy;
        }
    }
}
