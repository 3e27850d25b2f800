using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents generation settings.
	/// </summary>
	public class GenerationSettings : ICloneable
	{
		#region Dictionary

		/// <summary>
		/// Keys are compared with ordinal case-sensitive equality, so names differing only in case
		/// are separate settings.
		/// </summary>
		private Dictionary<string, object> _dictionary = new Dictionary<string, object>();

		#endregion

		/// <summary>
		/// Gets value for specified setting.
		/// </summary>
		/// <typeparam name="T">Value type.</typeparam>
		/// <param name="setting">Setting name.</param>
		/// <returns>Casted to T setting value.</returns>
		/// <exception cref="InvalidOperationException">Setting is not registered.</exception>
		public T GetValue<T>(string setting)
		{
			Guard.ArgumentNotNullOrEmpty(setting, nameof(setting));

			object value;
			if (!_dictionary.TryGetValue(setting, out value))
			{
				// A setting that was never set is an error here, unlike in GetValueOrDefault; a
				// stored null still counts as set.
				throw new InvalidOperationException();
			}

			// This is an unboxing or reference cast, so a value stored as int read as long throws
			// InvalidCastException instead of converting.
			return (T) value;
		}

		/// <summary>
		/// Gets value for specified setting or default value if there is no such seting.
		/// </summary>
		/// <typeparam name="T">Value type.</typeparam>
		/// <param name="setting">Setting name.</param>
		/// <returns>Casted to T setting value.</returns>
		public T GetValueOrDefault<T>(string setting)
		{
			Guard.ArgumentNotNullOrEmpty(setting, nameof(setting));

			object value;
			if (!_dictionary.TryGetValue(setting, out value))
			{
				// For value types this yields zero or false, which is indistinguishable from an
				// explicitly stored default.
				return default(T);
			}

			return (T) value;
		}

		/// <summary>
		/// Sets value <paramref name="value"/> for specified setting.
		/// </summary>
		/// <param name="setting">Setting name.</param>
		/// <param name="value">Value to set.</param>
		public void SetValue(string setting, object value)
		{
			Guard.ArgumentNotNullOrEmpty(setting, nameof(setting));

			_dictionary[setting] = value;
		}

		/// <summary>
		/// Gets or sets value for specified indexer.
		/// </summary>
		/// <param name="setting">Setting name.</param>
		/// <returns>Value for specified indexer.</returns>
		/// <exception cref="InvalidOperationException">Setting is not registered.</exception>
		public object this[string setting]
		{
			// The getter throws for settings that were never set, while the setter adds them on
			// demand.
			get { return GetValue<object>(setting); }
			set { SetValue(setting, value); }
		}

		/// <inheritdoc />
		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach (var pair in _dictionary)
			{
				// Entries appear in dictionary enumeration order; a null value prints as nothing
				// after the equals sign.
				sb.AppendLine(pair.Key + " = " + pair.Value);
			}

			return sb.ToString();
		}

		#region Implementation of ICloneable

		/// <summary>
		/// Creates a copy of current <see cref="GenerationSettings"/> instance.
		/// </summary>
		public object Clone()
		{
			// This is a shallow copy: a new dictionary is made, but values that are reference
			// types are shared with the source.
			return new GenerationSettings {_dictionary = new Dictionary<string, object>(_dictionary)};
		}

		#endregion
	}
}
