using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// The named properties of a code context (flags such as "AllowLocalOwnersOnly", values such as
	/// a script moniker), read by the completion's generators and search strategies.
	/// </summary>
	public class ContextProperties
	{
		private readonly IDictionary<string, object> properties;

		public ContextProperties(IDictionary<string, object> properties)
		{
			this.properties = properties;
		}

		/// <summary>
		/// A missing name gives default(T); a stored value of another type throws on the cast.
		/// </summary>
		public T GetProperty<T>(string propertyName)
		{
			object value;
			if (!properties.TryGetValue(propertyName, out value))
				return default(T);
			return (T)value;
		}

		public bool GetFlag(string propertyName)
		{
			return GetProperty<bool>(propertyName);
		}
	}
}
