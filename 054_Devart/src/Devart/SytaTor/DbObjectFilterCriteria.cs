/*
 * Describes one filter condition on a database object: whether to read its name, schema name or
 * owner, which string operator to apply, and the pattern. MatchesObject compares
 * case-insensitively with ordinal rules. Equals compares all three settings, which
 * DbObjectNodesFilter relies on to compare whole filters.
 */
using System;

using Devart.Shell;

namespace Devart.SytaTor
{
	public class DbObjectFilterCriteria : IEquatable<DbObjectFilterCriteria>
	{
		#region Properties

		private DbObjectProperties _property;
		public DbObjectProperties Property
		{
			get
			{
				return _property;
			}
			set
			{
				_property = value;
			}
		}

		private string _pattern;
		public string Pattern
		{
			get
			{
				return _pattern;
			}
			set
			{
				_pattern = value;
			}
		}

		private StringOperators _operator;
		public StringOperators Operator
		{
			get
			{
				return _operator;
			}
			set
			{
				_operator = value;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Throws InvalidOperationException when Pattern is null, and also for a property or
		/// operator value outside the listed cases.
		/// </summary>
		internal bool MatchesObject(IDbObject dbObject)
		{
			if (Pattern == null)
				throw new InvalidOperationException("The pattern of filter criteria can not be null.");
			string nodeName = null;
			switch (Property)
			{
				case DbObjectProperties.Name:
					nodeName = dbObject.Name;
					break;
				case DbObjectProperties.SchemaName:
					nodeName = dbObject.SchemaName;
					break;
				case DbObjectProperties.Owner:
					nodeName = dbObject.Owner;
					break;
				default:
					throw new InvalidOperationException("Unknown the property of database object.");
			}
			switch (Operator)
			{
				case StringOperators.Equals:
					// A null name takes part as a value here: because the pattern is never null at
					// this point, Equals is false and NotEquals is true for a null name.
					return string.Equals(nodeName, Pattern, StringComparison.OrdinalIgnoreCase);
				case StringOperators.NotEquals:
					return !string.Equals(nodeName, Pattern, StringComparison.OrdinalIgnoreCase);
				case StringOperators.Contains:
					// The containment operators return false for a missing name instead of
					// throwing. For example, name "Orders" with pattern "ord" matches under
					// Contains and StartsWith.
					if (nodeName == null)
						return false;
					return nodeName.IndexOf(Pattern, StringComparison.OrdinalIgnoreCase) >= 0;
				case StringOperators.StartsWith:
					if (nodeName == null)
						return false;
					return nodeName.StartsWith(Pattern, StringComparison.OrdinalIgnoreCase);
				case StringOperators.EndsWith:
					if (nodeName == null)
						return false;
					return nodeName.EndsWith(Pattern, StringComparison.OrdinalIgnoreCase);
				default:
					throw new InvalidOperationException(string.Format("Unknown the string operator {0}.", Operator));
			}
		}

		#endregion

		#region IEquatable<DbObjectFilterCriteria> Members

		public bool Equals(DbObjectFilterCriteria other)
		{
			if (this == other)
				return true;
			// Pattern is compared ordinally and case-sensitively here, unlike in matching, so
			// "abc" and "ABC" count as different criteria.
			return Property == other.Property && Operator == other.Operator && string.Equals(Pattern, other.Pattern);
		}

		#endregion
	}
}
