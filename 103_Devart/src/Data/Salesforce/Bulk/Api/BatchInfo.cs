namespace Devart.Data.Salesforce.Bulk.Api
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.force.com/2009/06/asyncapi/dataload")]
	[System.Xml.Serialization.XmlRootAttribute("batchInfo", Namespace="http://www.force.com/2009/06/asyncapi/dataload", IsNullable=false)]
	public partial class BatchInfo
	{
		private string idField;

        private string jobIdField;

        private BatchStateEnum stateField;

        private string stateMessageField;

        private System.DateTime createdDateField;

        private System.DateTime systemModstampField;

        private bool systemModstampFieldSpecified;

        private int numberRecordsProcessedField;

        private int numberRecordsFailedField;

        private bool numberRecordsFailedFieldSpecified;

        private long totalProcessingTimeField;

        private bool totalProcessingTimeFieldSpecified;

        private long apiActiveProcessingTimeField;

        private bool apiActiveProcessingTimeFieldSpecified;

        private long apexProcessingTimeField;

        private bool apexProcessingTimeFieldSpecified;


        public string id
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
			}
		}

		public string jobId
		{
			get
			{
				return this.jobIdField;
			}
			set
			{
				this.jobIdField = value;
			}
		}

		public BatchStateEnum state
		{
			get
			{
				return this.stateField;
			}
			set
			{
				this.stateField = value;
			}
		}

		public string stateMessage
		{
			get
			{
				return this.stateMessageField;
			}
			set
			{
				this.stateMessageField = value;
			}
		}

		public System.DateTime createdDate
		{
			get
			{
				return this.createdDateField;
			}
			set
			{
				this.createdDateField = value;
			}
		}

		public System.DateTime systemModstamp
		{
			get
			{
				return this.systemModstampField;
			}
			set
			{
				this.systemModstampField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool systemModstampSpecified
		{
			get
			{
				return this.systemModstampFieldSpecified;
			}
			set
			{
				this.systemModstampFieldSpecified = value;
			}
		}

		public int numberRecordsProcessed
		{
			get
			{
				return this.numberRecordsProcessedField;
			}
			set
			{
				this.numberRecordsProcessedField = value;
			}
		}

		public int numberRecordsFailed
		{
			get
			{
				return this.numberRecordsFailedField;
			}
			set
			{
				this.numberRecordsFailedField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberRecordsFailedSpecified
		{
			get
			{
				return this.numberRecordsFailedFieldSpecified;
			}
			set
			{
				this.numberRecordsFailedFieldSpecified = value;
			}
		}

		public long totalProcessingTime
		{
			get
			{
				return this.totalProcessingTimeField;
			}
			set
			{
				this.totalProcessingTimeField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool totalProcessingTimeSpecified
		{
			get
			{
				return this.totalProcessingTimeFieldSpecified;
			}
			set
			{
				this.totalProcessingTimeFieldSpecified = value;
			}
		}

		public long apiActiveProcessingTime
		{
			get
			{
				return this.apiActiveProcessingTimeField;
			}
			set
			{
				this.apiActiveProcessingTimeField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool apiActiveProcessingTimeSpecified
		{
			get
			{
				return this.apiActiveProcessingTimeFieldSpecified;
			}
			set
			{
				this.apiActiveProcessingTimeFieldSpecified = value;
			}
		}

		public long apexProcessingTime
		{
			get
			{
				return this.apexProcessingTimeField;
			}
			set
			{
				this.apexProcessingTimeField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool apexProcessingTimeSpecified
		{
			get
			{
				return this.apexProcessingTimeFieldSpecified;
			}
			set
			{
				this.apexProcessingTimeFieldSpecified = value;
			}
		}
	}
}
