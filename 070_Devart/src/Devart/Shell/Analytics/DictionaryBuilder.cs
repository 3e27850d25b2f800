/*
 * Collects objects and flattens their public properties into one dictionary keyed by property
 * name, in the order the objects were added; null objects are skipped.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.Shell.Analytics
{
	internal sealed class DictionaryBuilder
	{
		private readonly List<object> objects = new List<object>();

		public static Dictionary<string, object> ToDictionary(params object[] objects)
		{
			var converter = new DictionaryBuilder();

			foreach (object obj in objects)
			{
				converter.Build(obj);
			}
			return converter.ToDictionary();
		}

		public DictionaryBuilder Build(object obj)
		{
			if (obj != null)
			{
				objects.Add(obj);
			}
			return this;
		}

		public Dictionary<string, object> ToDictionary()
		{
			var result = new Dictionary<string, object>();
			foreach (var source in objects)
			{
				AddToDictionary(result, source);
			}
			return result;
		}

		private void AddToDictionary(Dictionary<string, object> result, object source)
		{
			// Uses TypeDescriptor, so members of an anonymous type such as new { name = x } become
			// keys.
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source))
			{
				// Dictionary.Add throws ArgumentException when two collected objects share a
				// property name.
				result.Add(property.Name, property.GetValue(source));
			}
		}
	}
}
