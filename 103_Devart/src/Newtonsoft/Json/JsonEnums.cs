/*
 * Declares internal enums and one interface for the JSON library's parsing, writing and contract
 * options. Plain enums take implicit values from zero, while the flags enums give explicit values.
 */
using System;

namespace Newtonsoft.Json
{
	internal enum ParseOption
	{
		Value0,
		Value1,
		Value2
	}

	internal enum WriteOption
	{
		Value0,
		Value1,
		Value2
	}

	internal enum NullHandling
	{
		Value0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		Value6
	}

	internal enum ComparisonMode
	{
		Value0,
		Value1
	}

	internal enum DateMode
	{
		Value0,
		Value1
	}

	internal enum StringEscape
	{
		Value0,
		Value1,
		Value2
	}

	/// <summary>
	/// Value3 equals Value1 | Value2, not a new bit. With Flags, a value of 3 formats as "Value3",
	/// because an exact named match wins over listing bits.
	/// </summary>
	[Flags]
	internal enum MemberFlags
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4
	}

	internal enum TokenKind
	{
		Value0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		Value6
	}

	internal enum ObjectKind
	{
		Value0,
		Value1
	}

	internal enum ValueKind
	{
		Value0,
		Value1
	}

	internal enum FormatStyle
	{
		Value0,
		Value1,
		Value2
	}

	internal enum EscapeMode
	{
		Value0,
		Value1,
		Value2,
		Value3
	}

	internal enum LoadOption
	{
		Value0,
		Value1,
		Value2
	}

	internal enum TypeNameMode
	{
		Value0,
		Value1
	}

	internal enum ErrorMode
	{
		Value0,
		Value1
	}

	internal enum ContractKind
	{
		Value0,
		Value1,
		Value2,
		Value3
	}

	internal enum ResolveMode
	{
		Value0,
		Value1,
		Value2
	}

	/// <summary>
	/// Position data is exposed as a HasPosition method plus two read-only int properties. The
	/// interface puts no constraint on those positions when HasPosition returns false.
	/// </summary>
	internal interface IJsonPositionTracker
	{
		bool HasPosition();

		int LinePosition { get; }

		int ColumnPosition { get; }
	}

	internal enum ReferenceMode
	{
		Value0,
		Value1,
		Value2
	}

	internal enum ConverterMode
	{
		Value0,
		Value1,
		Value2
	}

	/// <summary>
	/// As in MemberFlags, Value3 is the union of Value1 and Value2, so testing for Value3 requires
	/// both bits.
	/// </summary>
	[Flags]
	internal enum SerializeFlags
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3
	}

	[Flags]
	internal enum DeserializeFlags
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3
	}
}
