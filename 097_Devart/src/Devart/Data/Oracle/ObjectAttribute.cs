using System;
using System.Data;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Describes one attribute of an object type. A non-null ObjectType marks a nested attribute.
	/// </summary>
	internal class ObjectAttribute : MarshalByRefObject
	{
		internal string Name;

		internal int Ordinal;

		internal int Length;

		internal int Width;

		internal int Scale;

		internal int Size;

		internal OracleDbType DbType;

		internal OracleTypeInfo ObjectType;

		internal DataReaderBase Context;

		internal short Precision;

		internal short Flags;

		internal short Offset;

		internal bool IsNullable;

		internal ObjectAttribute()
		{
		}

		/// <summary>An object attribute of a type that is not final is kept as its own image (a subtype may stand in it), not inline.</summary>
		internal bool m
		{
			get { return ObjectType != null && !ObjectType.IsFinal; }
		}

		/// <summary>The CLR type a value set on the attribute is kept in (the record wrapper's).</summary>
		internal Type GetAttributeType()
		{
			return OracleIdentifierUtils.GetClrType(DbType, false);
		}

		/// <summary>A large object attribute's type (BLOB, CLOB, NCLOB or BFILE).</summary>
		internal OracleDbType g
		{
			get { return DbType; }
		}

		public string GetName()
		{
			return Name;
		}

		public OracleDbType GetDbType()
		{
			return DbType;
		}

		public int GetWidth()
		{
			return Width;
		}

		public int GetScale()
		{
			return Scale;
		}

		public OracleTypeInfo GetObjectType()
		{
			return ObjectType;
		}

		/// <summary>
		/// Nested attributes report their object type's name; scalar attributes report the name for
		/// their database type.
		/// </summary>
		public string GetTypeName()
		{
			if (ObjectType == null)
			{
				return OracleIdentifierUtils.GetTypeName(DbType);
			}
			return ObjectType.GetName();
		}
	}
}
