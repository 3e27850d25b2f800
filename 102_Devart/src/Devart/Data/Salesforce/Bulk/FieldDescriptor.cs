/*
 * Holds read-only metadata for one field; one constructor builds an unaliased field, the other
 * sets an alias and related values.
 */
namespace Devart.Data.Salesforce.Bulk
{
	using System;

	internal struct FieldDescriptor
	{
		internal readonly string Name;
		internal readonly string Alias;
		internal readonly SalesforceType Type;
		internal readonly bool IsPlain;
		internal readonly bool HasAlias;
		internal readonly bool IsIncluded;
		internal readonly string Namespace;
		internal readonly string Label;

		/// <summary>
		/// IsPlain takes isOwn; every other member stays null or false.
		/// </summary>
		internal FieldDescriptor(string name, SalesforceType type, bool isOwn)
		{
			Name = name;
			Alias = null;
			Type = type;
			IsPlain = isOwn;
			HasAlias = false;
			IsIncluded = false;
			Namespace = null;
			Label = null;
		}

		/// <summary>
		/// Sets HasAlias and never IsPlain; referencesTo goes to Namespace, relationshipName to
		/// Label.
		/// </summary>
		internal FieldDescriptor(string name, string voidName, SalesforceType type, string referencesTo, string relationshipName, bool isFile)
		{
			Name = name;
			Alias = voidName;
			Type = type;
			IsPlain = false;
			HasAlias = true;
			IsIncluded = isFile;
			Namespace = referencesTo;
			Label = relationshipName;
		}
	}
}
