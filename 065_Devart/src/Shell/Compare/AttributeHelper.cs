/*
 * Reads attributes attached to individual enum members through reflection, mainly to turn a value
 * into its DescriptionAttribute text, and wraps enum values so that their display text is that
 * description.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Implements attribute engine of enum values
	/// </summary>
	public static class AttributeHelper
	{
		/// <summary>
		/// Gets enum value attributes
		/// </summary>
		public static AttributeType GetEnumAttribute<AttributeType>(Enum enumValue) where AttributeType : Attribute
		{
			// ToString gives the member name only for a single defined value, while an undefined
			// number or a combination of flags gives a string with no matching field, so null is
			// returned.
			FieldInfo field = enumValue.GetType().GetField(enumValue.ToString());
			if (field == null)
				return null;
			// The first attribute assignable to AttributeType is returned, in the order reflection
			// lists them.
			object[] attrs = field.GetCustomAttributes(true);
			for (int i = 0; i < attrs.Length; ++i)
			{
				AttributeType attr = attrs[i] as AttributeType;
				if (attr != null)
					return attr;
			}

			return null;
		}
		/// <summary>
		/// Gets enum value description
		/// </summary>
		public static string GetEnumDescription(Enum enumValue)
		{
			DescriptionAttribute attr = GetEnumAttribute<DescriptionAttribute>(enumValue);
			if (attr != null)
				return attr.Description;

			return string.Empty;
		}
	}

	/// <summary>
	/// Implements wrapper for enum types
	/// </summary>
	public class EnumWrapper<EnumType> where EnumType : struct
	{
		private EnumType val;

		public EnumWrapper(EnumType value)
		{
			// The struct constraint also admits non-enum types such as int, so the enum check is
			// made at run time.
			if (typeof(EnumType).IsEnum == false)
				throw new ArgumentException("EnumType must be an enumerated type.");

			this.val = value;
		}

		public EnumType Value { get { return this.val; } set { this.val = value; } }

		public override bool Equals(object obj)
		{
			if (obj is EnumWrapper<EnumType>)
				return (obj as EnumWrapper<EnumType>).Value.Equals(this.Value);
			else
				return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}
		public override string ToString()
		{
			return AttributeHelper.GetEnumDescription(this.Value as Enum);
		}
	}
}
