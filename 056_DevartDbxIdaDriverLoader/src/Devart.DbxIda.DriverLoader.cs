/*
 * Registers and unregisters meta-data writer classes in a class registry under a key made from a
 * fixed namespace prefix plus the class name, and defines a writer that turns column data types
 * into SQL text. The writer's constructor calls Open, which creates a meta-data reader only when
 * none is set yet. The custom writer base handles ANSI string and blob columns itself and passes
 * every other data type to its base class. Each class has a static constructor that forces a unit
 * type's class constructor to run before the class is first used.
 */
namespace Devart.DbxIda.DriverLoader
{
	using Borland.Data;
	using Borland.Delphi;
	using Borland.Vcl;
	using Borland.Vcl.Units;
	using Devart.DbxIda.DriverLoader.Units;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;

	[TUnitNameAttribute("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaData")]
	public partial class TDBXDevartMetaDataWriterFactory
	{
		[TMethodAttribute(4)]
		public static void RegisterWriter(TDBXDevartMetaDataWriterFactory.f Self, string DialectName, [TAliasTypeAttribute(typeof(__na21253d601aa31a4612b438b))] __na21253d601aa31a4612b438b WriterClass)
		{
			// The key is the prefix plus the class name, so a writer class named X is stored as
			// "Devart.DbxIda.DriverLoader.X"; UnRegisterWriter builds the same key, so both
			// prefixes must change together.
			TClassRegistry registry = TClassRegistry.GetClassRegistry(TClassRegistry.__nd738657ddda47c50eba47c5e.__nb235c1e93c71e7796b98d39c);
			// GetCallingAssembly records the assembly of the method that called RegisterWriter,
			// not this assembly.
			registry.RegisterClass("Devart.DbxIda.DriverLoader." + TObjectHelper.ClassName(WriterClass), WriterClass, System.Reflection.Assembly.GetCallingAssembly());
		}

		[TMethodAttribute(4)]
		public static void UnRegisterWriter(TDBXDevartMetaDataWriterFactory.f Self, string DialectName, [TAliasTypeAttribute(typeof(__na21253d601aa31a4612b438b))] __na21253d601aa31a4612b438b WriterClass)
		{
			// Removes the entry by the same prefixed name that RegisterWriter used, so only a
			// class registered through that path is found.
			TClassRegistry.GetClassRegistry(TClassRegistry.__nd738657ddda47c50eba47c5e.__nb235c1e93c71e7796b98d39c).UnregisterClass("Devart.DbxIda.DriverLoader." + TObjectHelper.ClassName(WriterClass));
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}

		[return: TAliasTypeAttribute(typeof(__na21253d601aa31a4612b438b))]
		public __na21253d601aa31a4612b438b ClassType()
		{
			return TObjectHelper.ClassType(this);
		}

		/// <summary>
		/// This class-level helper and the ones after it cast Self to the class-reference type and
		/// forward it to TObjectHelper, adding no logic of their own.
		/// </summary>
		[TMethodAttribute(4)]
		public static string ClassName(TDBXDevartMetaDataWriterFactory.f Self)
		{
			return TObjectHelper.ClassName((__na21253d601aa31a4612b438b)Self);
		}

		[TMethodAttribute(4)]
		public static bool ClassNameIs(TDBXDevartMetaDataWriterFactory.f Self, [In] string Name)
		{
			return TObjectHelper.ClassNameIs((__na21253d601aa31a4612b438b)Self, Name);
		}

		[TMethodAttribute(4)]
		[return: TAliasTypeAttribute(typeof(__na21253d601aa31a4612b438b))]
		public static __na21253d601aa31a4612b438b ClassParent(TDBXDevartMetaDataWriterFactory.f Self)
		{
			return TObjectHelper.ClassParent((__na21253d601aa31a4612b438b)Self);
		}

		[TMethodAttribute(4)]
		public static Type ClassInfo(TDBXDevartMetaDataWriterFactory.f Self)
		{
			return TObjectHelper.ClassInfo((__na21253d601aa31a4612b438b)Self);
		}

		[TMethodAttribute(4)]
		public static bool InheritsFrom(TDBXDevartMetaDataWriterFactory.f Self, __na21253d601aa31a4612b438b AClass)
		{
			return TObjectHelper.InheritsFrom((__na21253d601aa31a4612b438b)Self, AClass);
		}

		[TMethodAttribute(4)]
		public static MemberInfo MethodAddress(TDBXDevartMetaDataWriterFactory.f Self, [In] string AName)
		{
			return TObjectHelper.MethodAddress((__na21253d601aa31a4612b438b)Self, AName);
		}

		[TMethodAttribute(4)]
		public static string MethodName(TDBXDevartMetaDataWriterFactory.f Self, MemberInfo ACode)
		{
			return TObjectHelper.MethodName((__na21253d601aa31a4612b438b)Self, ACode);
		}

		public object FieldAddress([In] string AName)
		{
			return TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}

		/// <summary>
		/// Forces the DbxDevartInterBaseMetaData unit type's class constructor to run before any
		/// member of this class is used.
		/// </summary>
		static TDBXDevartMetaDataWriterFactory()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Devart.DbxIda.DriverLoader.Units.DbxDevartInterBaseMetaData).TypeHandle);
		}
	}
}

namespace Devart.DbxIda.DriverLoader
{
	using Borland.Data;
	using Borland.Delphi;
	using Borland.Vcl;
	using Borland.Vcl.Units;
	using Devart.DbxIda.DriverLoader.Units;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;

	[TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBaseMetaDataWriter")]
	public class TDBXDevartInterBaseMetaDataWriter : TDBXDevartInterBaseCustomMetaDataWriter
	{
		/// <summary>
		/// Opens at construction, so FReader is already set when the object is first used.
		/// </summary>
		public TDBXDevartInterBaseMetaDataWriter() : base()
		{
			this.Open();
		}

		/// <summary>
		/// Open can be called repeatedly: an existing reader is kept and a new one is created only
		/// while FReader is null.
		/// </summary>
		public override void Open()
		{
			if ((this.FReader == null))
			{
				this.FReader = new TDBXDevartInterbaseMetaDataReader();
			}
		}

		/// <summary>
		/// These overrides return constants, so their answers do not depend on any connection or
		/// reader state.
		/// </summary>
		protected internal override bool IsIndexNamesGlobal()
		{
			return true;
		}

		protected internal override bool IsSerializedIsolationSupported()
		{
			return false;
		}

		protected internal override bool IsMixed_DDL_DML_Supported()
		{
			return false;
		}

		protected internal override int GetAlterTableSupport()
		{
			return 12812;
		}

		protected internal override string GetSqlKeyGeneratedIndexName()
		{
			return "";
		}

		protected internal override bool IsSchemasSupported()
		{
			return false;
		}

		static TDBXDevartInterBaseMetaDataWriter()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Devart.DbxIda.DriverLoader.Units.DBXDevartInterBaseMetaDataWriter).TypeHandle);
		}
	}
}

namespace Devart.DbxIda.DriverLoader
{
	using Borland.Data;
	using Borland.Delphi;
	using Borland.Vcl;
	using Borland.Vcl.Units;
	using Devart.DbxIda.DriverLoader.Units;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;

	[TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBaseMetaDataWriter")]
	public class TDBXDevartInterBaseCustomMetaDataWriter : TDBXBaseMetaDataWriter
	{
		/// <summary>
		/// Only AnsiStringType and BlobType get dialect-specific text here; every other type uses
		/// the base writer's formatting.
		/// </summary>
		protected internal override void MakeSqlDataType([In] StringBuilder Buffer, [In] TDBXDataTypeDescription DataType, [In] TDBXTableRow ColumnRow, [In] int[] Overrides)
		{
			switch (DataType.DbxDataType)
			{
				case TDBXDataTypes.AnsiStringType:
				{
					this.FormatStringType(Buffer, DataType, ColumnRow, Overrides);
					break;
				}

				case TDBXDataTypes.BlobType:
				{
					this.FormatBlobType(Buffer, DataType, ColumnRow, Overrides);
					break;
				}

				default:
				{
					base.MakeSqlDataType(Buffer, DataType, ColumnRow, Overrides);
					break;
				}

			}

		}

		internal void FormatStringType([In] StringBuilder Buffer, [In] TDBXDataTypeDescription DataType, [In] TDBXTableRow ColumnRow, [In] int[] Overrides)
		{
			// Overrides must hold at least one element; a negative first entry means the length
			// comes from the column row instead.
			int length = Overrides[0];
			if ((length < 0))
			{
				// Reads the length from the column row's value at index 5, passing -1 to GetInt32.
				length = ((TDBXValue)((TDBXWritableValueList)ColumnRow).get_Value(5)).GetInt32(-1);
			}

			if (DataType.FixedLength)
			{
				Buffer.Append("CHAR");
			}
			else
			{
				Buffer.Append("VARCHAR");
			}

			// With Overrides[0] = -1, a row length of 20 and a non-fixed type, the result is
			// "VARCHAR(20)"; a length of 0 or less omits the parentheses and gives plain
			// "VARCHAR".
			if ((length > 0))
			{
				Buffer.Append('(');
				Buffer.Append(Borland.Vcl.Units.SysUtils.IntToStr(length));
				Buffer.Append(')');
			}

			// The character-set clause follows the length, so a fixed 10-length Unicode column
			// gives "CHAR(10) CHARACTER SET UNICODE_FSS".
			if (UnicodeSpecificationRequired(ColumnRow))
			{
				Buffer.Append(" CHARACTER SET UNICODE_FSS");
			}

		}

		internal void FormatBlobType([In] StringBuilder Buffer, [In] TDBXDataTypeDescription DataType, [In] TDBXTableRow ColumnRow, [In] int[] Overrides)
		{
			bool unicode;
			// Sub-type "0" and no Unicode clause stay in place for any value other than 1 or 26,
			// so such a blob is written as "BLOB SUB_TYPE 0".
			string subType = "0";
			unicode = false;
			// Switches on the column row's value at index 12, read with GetInt32 and 3 as its
			// argument.
			switch (((TDBXValue)((TDBXWritableValueList)ColumnRow).get_Value(12)).GetInt32(3))
			{
				case 1:
				{
					// A value of 1 with the Unicode flag set yields "BLOB SUB_TYPE 1 CHARACTER SET
					// UNICODE_FSS".
					unicode = UnicodeSpecificationRequired(ColumnRow);
					subType = "1";
					break;
				}

				case 26:
				{
					unicode = UnicodeSpecificationRequired(ColumnRow);
					subType = "TEXT";
					break;
				}

			}
			Buffer.Append("BLOB SUB_TYPE ");
			Buffer.Append(subType);
			if (unicode)
			{
				Buffer.Append(" CHARACTER SET UNICODE_FSS");
			}

		}

		internal bool UnicodeSpecificationRequired([In] TDBXTableRow ColumnRow)
		{
			// Both the string and the blob formatting decide on the Unicode clause from the
			// boolean at index 14 of the column row.
			return ((TDBXValue)((TDBXWritableValueList)ColumnRow).get_Value(14)).GetBoolean();
		}

		static TDBXDevartInterBaseCustomMetaDataWriter()
		{
			// Same unit class constructor as the derived writer triggers, so it runs whichever of
			// the two classes is touched first.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Devart.DbxIda.DriverLoader.Units.DBXDevartInterBaseMetaDataWriter).TypeHandle);
		}
	}
}
