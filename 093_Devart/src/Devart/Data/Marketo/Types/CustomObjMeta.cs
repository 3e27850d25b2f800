/*
 * Holds a custom object's metadata in public fields, including timestamps, key and dedupe field
 * names, searchable field groups and field entries.
 */
using System;

namespace Devart.Data.Marketo.Types
{

	internal class CustomObjMeta
	{
		public string name;
		public string displayName;
		public string description;
		public System.DateTime createdAt;
		public System.DateTime updatedAt;
		public string idField;
		public string[] dedupeFields;
		public string[][] searchableFields;
		public CustomObjFields[] fields;
	}
}
