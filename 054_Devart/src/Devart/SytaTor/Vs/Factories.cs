/*
 * Declares the GUIDs that the editor code shares, and a set of editor factories. Each factory
 * carries a fixed COM GUID and lists the file extensions it claims; all other behaviour comes from
 * the base factory classes.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs {

	/// <summary>
	/// CommandSetGuid is what EditorController attaches to key-down shortcuts, and EditorTypeGuid
	/// is what it reports as the editor type.
	/// </summary>
	internal class EditorGuids {
		public static readonly Guid AuxiliaryGuid = new Guid("39E9E59C-8300-4c33-8891-EC7769533530");
		public static readonly Guid CommandSetGuid = new Guid("C64BC9B6-C3EC-4dfa-81CA-50F88271BB0F");
		public static readonly Guid EditorTypeGuid = new Guid("0BB3D7C1-82F9-49b0-8EAA-04DF75EA98C6");
	}

	/// <summary>
	/// Claims .sql like SqlEditorFactory, but derives from the encoding-aware base class.
	/// </summary>
	[Guid("0D492B0B-6167-4770-9E86-56D1B91F3143")]
	internal class SqlEncodingEditorFactory : VsBaseEditorFactoryWithEncoding
	{
		
		public override string[] GetExtensions() { 
			return new string[] { ".sql" };
		}
	}

	[Guid("0DE17B81-2A39-45a5-8D91-101C7D2C3419")]
	internal class SqlEditorFactory : VsBaseEditorFactory
	{
		
		public override string[] GetExtensions()
		{ 
			return new string[] { ".sql" };
		}
	}

	[Guid("0EE8C8B6-2F29-468e-8B62-CEF1AD1F428F")]
	internal class QueryEditorFactory : VsBaseEditorFactory
	{
		
		public override string[] GetExtensions()
		{ 
			return new string[] { ".qry" };
		}
	}

	[Guid("7925B3BF-7917-47a7-ABC1-1516B2A8A81C")]
	internal class DatabaseDiagramEditorFactory : VsBaseEditorFactory
	{
		
		public override string[] GetExtensions()
		{ 
			return new string[] { ".dbd" };
		}
	}

	[Guid("0E9A8A36-F705-4DD9-9054-CE272A70CB2B")]
	internal class SchemaCompareEditorFactory : VsBaseEditorFactory
	{	
		public override string[] GetExtensions()
		{ 
			return new string[] { ".scomp" };
		}
	}
			
	[Guid("0E6EEAD3-DCCE-40F9-A9A3-9C0EB47A0944")]
	internal class DataCompareEditorFactory : VsBaseEditorFactory
	{
		public override string[] GetExtensions()
		{ 
			return new string[] { ".dcomp" };
		}
	}

	[Guid("0E658D65-04B9-4a8b-9A42-8F346C6A1116")]
	internal class ReportEditorFactory : VsBaseEditorFactory
	{		
		public override string[] GetExtensions()
		{
			return new string[] { ".rdb" };
		}
	}	

	[Guid("CC2FED63-B947-4BB1-BD27-40B257A2728D")]
	internal class MetadataEditorFactory : VsBaseEditorFactory
	{
		
		public override string[] GetExtensions()
		{
			return new string[] { ".mdet" };
		}
	}

	/// <summary>
	/// Returns a single empty string as its extension list rather than an empty array.
	/// </summary>
	[Guid("0CE289DA-75B1-429c-8FB7-EC46015C2CFE")]
	internal class GenericEditorFactory : VsBaseEditorFactory {
		
		public override string[] GetExtensions() {
			return new string[] { string.Empty };
		}
	}
}
