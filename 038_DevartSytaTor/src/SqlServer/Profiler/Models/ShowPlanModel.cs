using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
	[XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[GeneratedCode("xsd", "4.6.1055.0")]
	public class HashSpillDetailsType {
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong GrantedMemoryKb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool GrantedMemoryKbSpecified { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong UsedMemoryKb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool UsedMemoryKbSpecified { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong WritesToTempDb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WritesToTempDbSpecified { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong ReadsFromTempDb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReadsFromTempDbSpecified { get; set; }

		public override string ToString() {
			return string.Format(MsSqlProfilerSR.HashSpillDetails,
				this.WritesToTempDb, this.ReadsFromTempDb, ProfilerUtils.ConvertToUnitByte(this.GrantedMemoryKb * 1024ul),
				ProfilerUtils.ConvertToUnitByte(this.UsedMemoryKb * 1024ul));
		}
	}
	
	[XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[GeneratedCode("xsd", "4.6.1055.0")]
	public class SortSpillDetailsType {
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong GrantedMemoryKb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool GrantedMemoryKbSpecified { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong UsedMemoryKb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool UsedMemoryKbSpecified { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong WritesToTempDb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WritesToTempDbSpecified { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong ReadsFromTempDb { get; set; }
	
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReadsFromTempDbSpecified { get; set; }

		public override string ToString() {
			return string.Format(MsSqlProfilerSR.SortSpillDetails,
				this.WritesToTempDb, this.ReadsFromTempDb, ProfilerUtils.ConvertToUnitByte(this.GrantedMemoryKb * 1024ul),
				ProfilerUtils.ConvertToUnitByte(this.UsedMemoryKb * 1024ul));
		}
	}
	
	[XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[GeneratedCode("xsd", "4.6.1055.0")]
	public class PutType : RemoteQueryType {
		
		private RelOpType relOpField;

		public RelOpType RelOp {
			get { return this.relOpField; }
			set { this.relOpField = value; }
		}
	}
	
	[XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[GeneratedCode("xsd", "4.6.1055.0")]
	public class SeekPredicatePartType {
		[XmlElement("SeekPredicateNew")]
		public SeekPredicateNewType[] Items { get; set; }
	}
	
	[XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[GeneratedCode("xsd", "4.6.1055.0")]
	public class WindowAggregateType : RelOpBaseType {

		private RelOpType relOpField;

		public RelOpType RelOp {
			get { return this.relOpField; }
			set { this.relOpField = value; }
		}
	}
	
	[XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[GeneratedCode("xsd", "4.6.1055.0")]
	public class ForeignKeyReferencesCheckType : RelOpBaseType {

		private RelOpType relOpField;
		private ForeignKeyReferenceCheckType[] foreignKeyReferenceCheckField;
		private int foreignKeyReferencesCountField;
		private bool foreignKeyReferencesCountFieldSpecified;
		private int noMatchingIndexCountField;
		private bool noMatchingIndexCountFieldSpecified;
		private int partialMatchingIndexCountField;
		private bool partialMatchingIndexCountFieldSpecified;

		public RelOpType RelOp {
			get { return this.relOpField; }
			set { this.relOpField = value; }
		}

		[XmlElement("ForeignKeyReferenceCheck")]
		public ForeignKeyReferenceCheckType[] ForeignKeyReferenceCheck {
			get { return this.foreignKeyReferenceCheckField; }
			set { this.foreignKeyReferenceCheckField = value; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int ForeignKeyReferencesCount {
			get { return this.foreignKeyReferencesCountField; }
			set { this.foreignKeyReferencesCountField = value; }
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ForeignKeyReferencesCountSpecified {
			get { return this.foreignKeyReferencesCountFieldSpecified; }
			set { this.foreignKeyReferencesCountFieldSpecified = value; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int NoMatchingIndexCount {
			get { return this.noMatchingIndexCountField; }
			set { this.noMatchingIndexCountField = value; }
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool NoMatchingIndexCountSpecified {
			get { return this.noMatchingIndexCountFieldSpecified; }
			set { this.noMatchingIndexCountFieldSpecified = value; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int PartialMatchingIndexCount {
			get { return this.partialMatchingIndexCountField; }
			set { this.partialMatchingIndexCountField = value; }
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PartialMatchingIndexCountSpecified {
			get { return this.partialMatchingIndexCountFieldSpecified; }
			set { this.partialMatchingIndexCountFieldSpecified = value; }
		}
	}
	
	[XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[GeneratedCode("xsd", "4.6.1055.0")]
	public class ForeignKeyReferenceCheckType {
		
		private IndexScanType indexScanField;

		public IndexScanType IndexScan {
			get { return this.indexScanField; }
			set { this.indexScanField = value; }
		}
	}
}
