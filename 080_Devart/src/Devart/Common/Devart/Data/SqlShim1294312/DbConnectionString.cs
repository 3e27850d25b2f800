/*
 * Converts raw connection-string values to bool, int and string, and exposes connection-string
 * entries as component-model properties. ValueConverter is a set of static helpers that a
 * builder's keyword setter calls on each incoming value before assigning it.
 * ConnectionStringPropertyDescriptor reads, writes, resets and checks serialization of one entry
 * on a ConnectionStringBuilderBase, always addressing it by the descriptor's DisplayName. A
 * descriptor can be flagged to call RefreshComponent after each write or reset; that hook does
 * nothing unless a subclass overrides it.
 */
using System;
using System.ComponentModel;

using Devart.Common;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
	internal sealed class ValueConverter
	{
		/// <summary>
		/// Private constructor, because the class offers only static conversion helpers.
		/// </summary>
		ValueConverter()
		{
		}

		/// <summary>
		/// Strings are matched against true/yes and false/no as given, then again after trimming,
		/// and are finally handed to bool.Parse, whose FormatException is not wrapped. Example: "
		/// Yes " matches once trimmed and returns true. Non-strings go through IConvertible, so 0
		/// gives false and 5 gives true. A value that is not IConvertible, or cannot convert, is
		/// wrapped in InvalidOperationException.
		/// </summary>
		internal static bool ToBool(object value)
		{
			string str;
			ConnectionHelper.NotNull(value, "value");

			str = value as string;
			if (str != null)
			{
				if (ConnectionHelper.EqualsIC(str, "true") || ConnectionHelper.EqualsIC(str, "yes"))
					return true;
				if (ConnectionHelper.EqualsIC(str, "false") || ConnectionHelper.EqualsIC(str, "no"))
					return false;

				str = str.Trim();

				if (ConnectionHelper.EqualsIC(str, "true") || ConnectionHelper.EqualsIC(str, "yes"))
					return true;
				if (ConnectionHelper.EqualsIC(str, "false") || ConnectionHelper.EqualsIC(str, "no"))
					return false;

				return bool.Parse(str);
			}
			else
			{
				try
				{
					return ((IConvertible)value).ToBoolean(null);
				}
				catch (Exception exception)
				{
					throw new InvalidOperationException(ResourceMessages.Get("ConvertFailed", value.GetType(), typeof(bool)), exception);
				}
			}
		}

		/// <summary>
		/// Converts through IConvertible with no format provider: "30" gives 30, and a double 2.5
		/// rounds to even and gives 2. Unparseable text, a value outside the int range and a
		/// non-IConvertible value all become InvalidOperationException, with the original exception
		/// as the inner one.
		/// </summary>
		internal static int ToInt(object value)
		{
			ConnectionHelper.NotNull(value, "value");

			try
			{
				return ((IConvertible)value).ToInt32(null);
			}
			catch (Exception exception)
			{
				throw new InvalidOperationException(ResourceMessages.Get("ConvertFailed", value.GetType(), typeof(int)), exception);
			}
		}

		/// <summary>
		/// Formats through IConvertible with no provider, so current-culture formatting applies to
		/// numbers, and true becomes "True"; a value that is not IConvertible is wrapped in
		/// InvalidOperationException.
		/// </summary>
		internal static string ToText(object value)
		{
			ConnectionHelper.NotNull(value, "value");

			try
			{
				return ((IConvertible)value).ToString(null);
			}
			catch (Exception exception)
			{
				throw new InvalidOperationException(ResourceMessages.Get("ConvertFailed", value.GetType(), typeof(string)), exception);
			}
		}
	}

	/// <summary>
	/// Components that are not a ConnectionStringBuilderBase read as null, ignore writes and report
	/// false for reset and serialization.
	/// </summary>
	internal class ConnectionStringPropertyDescriptor : PropertyDescriptor
	{
		public ConnectionStringPropertyDescriptor(string propertyName, Type componentType, Type propertyType, bool isReadOnly, Attribute[] attributes) : base(propertyName, attributes)
		{
			this.componentType = componentType;
			this.propertyType = propertyType;
			this.isReadOnly = isReadOnly;
			// Starts from the base display name; the first DisplayNameAttribute found in
			// attributes overrides it and ends the scan, and that name then serves as the builder
			// keyword.
			this.displayName = base.DisplayName;
			for (int i = 0; i < attributes.Length; i++)
			{
				Attribute attribute = attributes[i];
				DisplayNameAttribute attribute2 = attribute as DisplayNameAttribute;
				if (attribute2 != null)
				{
					this.displayName = attribute2.DisplayName;
					return;
				}
			}
		}

		/// <summary>
		/// A value counts as resettable exactly when the builder says it should be serialized.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
			if (builder != null)
			{
				return builder.ShouldSerialize(this.DisplayName);
			}
			return false;
		}

		public override object GetValue(object component)
		{
			ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
			object obj2;
			if ((builder != null) && builder.TryGetValue(this.DisplayName, out obj2))
			{
				return obj2;
			}
			return null;
		}

		/// <summary>
		/// Removing the keyword returns the builder to its default for that entry; the refresh hook
		/// runs only when notify-on-change was set.
		/// </summary>
		public override void ResetValue(object component)
		{
			ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
			if (builder != null)
			{
				builder.Remove(this.DisplayName);
				if (GetNotifyOnChange())
				{
					this.RefreshComponent(builder);
				}
			}
		}

		public override void SetValue(object component, object value)
		{
			ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
			if (builder != null)
			{
				// An empty string for a string property becomes null, which
				// SqlShimConnectionStringBuilder's indexer treats as removing the keyword rather
				// than storing an empty value.
				if ((this.PropertyType == typeof(string)) && string.Empty.Equals(value))
					value = null;

				builder[this.DisplayName] = value;
				if (GetNotifyOnChange())
				{
					this.RefreshComponent(builder);
				}
			}
		}

		/// <summary>
		/// Called after a write or reset when notify-on-change is on; it is empty here, so the flag
		/// has no effect unless a subclass overrides it.
		/// </summary>
		protected virtual void RefreshComponent(ConnectionStringBuilderBase component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			ConnectionStringBuilderBase builder = component as ConnectionStringBuilderBase;
			if (builder != null)
			{
				return builder.ShouldSerialize(this.DisplayName);
			}
			return false;
		}

		public override Type ComponentType
		{
			get
			{
				return this.componentType;
			}
		}

		public override string DisplayName
		{
			get
			{
				return this.displayName;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return this.isReadOnly;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return this.propertyType;
			}
		}

		/// <summary>
		/// The notify-on-change flag is kept in isSensitive;
		/// SqlShimConnectionStringBuilder.GetProperties sets it only for Integrated Security.
		/// </summary>
		internal bool GetNotifyOnChange()
		{
			return this.isSensitive;
		}

		internal void SetNotifyOnChange(bool value)
		{
			this.isSensitive = value;
		}

		#region Fields
        
        private Type componentType;
		private Type propertyType;
		private bool isReadOnly;
		private bool isSensitive;
		private string displayName;

		#endregion Fields
	}
}
