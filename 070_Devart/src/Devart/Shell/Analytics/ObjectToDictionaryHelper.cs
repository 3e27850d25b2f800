/*
 * Extension methods that turn the properties of an object, plus those of an optional second
 * object, into a dictionary keyed by property name, keeping only values of type T.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.Shell.Analytics
{
	internal static class ObjectToDictionaryHelper
	{
		public static IDictionary<string, object> ToDictionary(this object source, object additional = null)
		{
			return ToDictionary<object>(source, additional);
		}

		public static IDictionary<string, T> ToDictionary<T>(this object source, object additional = null)
		{
			if (source == null)
				throw new ArgumentNullException("source", "Unable to convert object to a dictionary. The source object is null.");

			var result = new Dictionary<string, T>();

			if (source != null)
			{
				foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source))
					AddPropertyToDictionary(property, source, result);
			}

			if (additional != null)
			{
				// Properties of the additional object are added after those of the source; a name
				// that appears in both throws on Dictionary.Add.
				foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(additional))
					AddPropertyToDictionary(property, additional, result);
			}

			return result;
		}

		private static void AddPropertyToDictionary<T>(PropertyDescriptor property, object source, Dictionary<string, T> dictionary)
		{
			object value = property.GetValue(source);

			// A value that is not of type T, including null, is dropped, so the object-typed
			// overload omits properties whose value is null.
			if (value is T)
			{
				dictionary.Add(property.Name, (T) value);
			}
		}
	}
}
