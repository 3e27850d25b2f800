/*
 * A mutable string-keyed bag of settings that generators read by name, such as GenerateAlias or
 * LocalOwners; it can be filled with collection-initializer syntax, printed and cloned.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
	public class GenerationSettings : ICloneable, System.Collections.IEnumerable
	{
		private Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// Both getters behave alike: a null or empty key fails the guard, a missing key gives
		/// default(T), and a stored value is cast, so a value of another type throws.
		/// </summary>
		public T GetValue<T>(string setting)
		{
		    Guard.ArgumentNotNullOrEmpty(setting, "setting");

		    object value;
		    if (!values.TryGetValue(setting, out value))
		    {
		        return default(T);
		    }

		    return (T) value;
		}

		public T GetValueOrDefault<T>(string setting)
		{
		    Guard.ArgumentNotNullOrEmpty(setting, "setting");

		    object value;
		    if (!values.TryGetValue(setting, out value))
		    {
		        return default(T);
		    }

		    return (T)value;
		}

		public void SetValue(string setting, object value)
		{
		    Guard.ArgumentNotNullOrEmpty(setting, "setting");
		
		    values[setting] = value;
		}

		/// <summary>Sets the value, so that a settings object can be written as a collection initializer.</summary>
		public void Add(string setting, object value)
		{
			SetValue(setting, value);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return values.GetEnumerator();
		}

		public object this[string setting]
		{
			get
			{
				// A missing key reads as null.
				return GetValue<object>(setting);
			}
			set
			{
				SetValue(setting, value);
			}
		}

		public override string ToString()
		{
			var strBuild = new StringBuilder();
			foreach (var pair in values)
			{
				// One "key = value" line per entry.
				strBuild.AppendLine(string.Concat(pair.Key, " = ", pair.Value));
			}

			return strBuild.ToString();
		}

		/// <summary>
		/// The copy has its own dictionary, so later SetValue calls do not affect the original, but
		/// the stored objects are shared.
		/// </summary>
		public object Clone()
		{
			return new GenerationSettings
			{
				values = new Dictionary<string, object>(values)
			};
		}
	}
}
