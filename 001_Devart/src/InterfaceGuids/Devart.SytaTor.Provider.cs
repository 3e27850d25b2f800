/*
 * Defines a table of thirteen fixed GUIDs, each filled once by a static constructor, and a pair of
 * memo-style editors built on DevExpress. One is a repository item that starts with three lines
 * and the other is a standalone memo control. Both editor classes return the same EditorClassInfo,
 * SqlEditInfo.ClassInfo, so DevExpress ties both of them to one editor description. The repository
 * item also names its editor type "SqlEdit".
 */
using System.Runtime.CompilerServices;

namespace InterfaceGuids
{
	/// <summary>
	/// The fields are assigned only in the static constructor, which the runtime runs before any
	/// static member is first accessed, so readers see the parsed values.
	/// </summary>
	internal static class InterfaceGuidTable
	{
		public static readonly global::System.Guid ClassGuid01;
		public static readonly global::System.Guid ClassGuid02;
		public static readonly global::System.Guid ClassGuid03;
		public static readonly global::System.Guid ClassGuid04;
		public static readonly global::System.Guid ClassGuid05;
		public static readonly global::System.Guid ClassGuid06;
		public static readonly global::System.Guid ClassGuid07;
		public static readonly global::System.Guid ClassGuid08;
		public static readonly global::System.Guid ClassGuid09;
		public static readonly global::System.Guid ClassGuid10;
		public static readonly global::System.Guid ClassGuid11;
		public static readonly global::System.Guid ClassGuid12;
		public static readonly global::System.Guid ClassGuid13;
		[MethodImpl(MethodImplOptions.NoInlining)]
		static InterfaceGuidTable()
		{
			// The Guid constructor parses each string and throws FormatException if one is
			// malformed. That error would reach callers as a TypeInitializationException on first
			// use of the table.
			InterfaceGuidTable.ClassGuid01 = new global::System.Guid("{0C8DED90-C623-49FE-A90F-E68677F263AE}");
			InterfaceGuidTable.ClassGuid02 = new global::System.Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
			InterfaceGuidTable.ClassGuid03 = new global::System.Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");
			InterfaceGuidTable.ClassGuid04 = new global::System.Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");
			InterfaceGuidTable.ClassGuid05 = new global::System.Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");
			InterfaceGuidTable.ClassGuid06 = new global::System.Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
			InterfaceGuidTable.ClassGuid07 = new global::System.Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");
			InterfaceGuidTable.ClassGuid08 = new global::System.Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
			InterfaceGuidTable.ClassGuid09 = new global::System.Guid("{AFC0791C-B2AD-45DE-834B-E0CA2B6A4C8C}");
			InterfaceGuidTable.ClassGuid10 = new global::System.Guid("{355558BD-8824-40ef-BFF8-4F7D4808DD9A}");
			InterfaceGuidTable.ClassGuid11 = new global::System.Guid("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}");
			InterfaceGuidTable.ClassGuid12 = new global::System.Guid("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}");
			InterfaceGuidTable.ClassGuid13 = new global::System.Guid("{EC8D7C31-CC69-40D8-B86A-B00448D02C21}");
		}
	}
}

namespace SqlEditRepository
{
	internal class SqlEditRepositoryItem : global::DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlEditRepositoryItem()
		{
			// New items start with LinesCount at 3 until a caller changes it.
			base.LinesCount = 3;
		}
		protected override global::DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return global::Devart.SytaTor.SqlEditInfo.ClassInfo;
			}
		}
		public override string EditorTypeName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// DevExpress uses this type name to pair the item with its registered editor, so
				// changing it alone can break that pairing.
				return "SqlEdit";
			}
		}
	}
}

namespace SqlEditControls
{
	internal class SqlMemoEdit : global::DevExpress.XtraEditors.MemoEdit
	{
		protected override global::DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the same class info as SqlEditRepositoryItem, so the standalone control
				// and the in-place editor share one description.
				return global::Devart.SytaTor.SqlEditInfo.ClassInfo;
			}
		}
		/// <summary>
		/// This adds nothing to MemoEdit's own setup; the three-line start is set only on the
		/// repository item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlMemoEdit()
		{
		}
	}
}
