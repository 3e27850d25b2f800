namespace Devart.Data.Salesforce.Bulk.Api
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.force.com/2009/06/asyncapi/dataload")]
	[System.Xml.Serialization.XmlRootAttribute("jobInfo", Namespace="http://www.force.com/2009/06/asyncapi/dataload", IsNullable=false)]
	public partial class JobInfo
	{
		private string idField;

        private OperationEnum operationField;

        private bool operationFieldSpecified;

        private string objectField;

        private string createdByIdField;

        private System.DateTime createdDateField;

        private bool createdDateFieldSpecified;

        private System.DateTime systemModstampField;

        private bool systemModstampFieldSpecified;

        private JobStateEnum stateField;

        private bool stateFieldSpecified;

        private string externalIdFieldNameField;

        private ConcurrencyModeEnum concurrencyModeField;

        private bool concurrencyModeFieldSpecified;

        private ContentType contentTypeField;

        private bool contentTypeFieldSpecified;

        private int numberBatchesQueuedField;

        private bool numberBatchesQueuedFieldSpecified;

        private int numberBatchesInProgressField;

        private bool numberBatchesInProgressFieldSpecified;

        private int numberBatchesCompletedField;

        private bool numberBatchesCompletedFieldSpecified;

        private int numberBatchesFailedField;

        private bool numberBatchesFailedFieldSpecified;

        private int numberBatchesTotalField;

        private bool numberBatchesTotalFieldSpecified;

        private int numberRecordsProcessedField;

        private bool numberRecordsProcessedFieldSpecified;

        private int numberRetriesField;

        private bool numberRetriesFieldSpecified;

        private string apiVersionField;

        private string assignmentRuleIdField;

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

		public OperationEnum operation
		{
			get
			{
				return this.operationField;
			}
			set
			{
				this.operationField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool operationSpecified
		{
			get
			{
				return this.operationFieldSpecified;
			}
			set
			{
				this.operationFieldSpecified = value;
			}
		}

		public string @object
		{
			get
			{
				return this.objectField;
			}
			set
			{
				this.objectField = value;
			}
		}

		public string createdById
		{
			get
			{
				return this.createdByIdField;
			}
			set
			{
				this.createdByIdField = value;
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

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool createdDateSpecified
		{
			get
			{
				return this.createdDateFieldSpecified;
			}
			set
			{
				this.createdDateFieldSpecified = value;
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

		public JobStateEnum state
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

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool stateSpecified
		{
			get
			{
				return this.stateFieldSpecified;
			}
			set
			{
				this.stateFieldSpecified = value;
			}
		}

		public string externalIdFieldName
		{
			get
			{
				return this.externalIdFieldNameField;
			}
			set
			{
				this.externalIdFieldNameField = value;
			}
		}

		public ConcurrencyModeEnum concurrencyMode
		{
			get
			{
				return this.concurrencyModeField;
			}
			set
			{
				this.concurrencyModeField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool concurrencyModeSpecified
		{
			get
			{
				return this.concurrencyModeFieldSpecified;
			}
			set
			{
				this.concurrencyModeFieldSpecified = value;
			}
		}

		public ContentType contentType
		{
			get
			{
				return this.contentTypeField;
			}
			set
			{
				this.contentTypeField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool contentTypeSpecified
		{
			get
			{
				return this.contentTypeFieldSpecified;
			}
			set
			{
				this.contentTypeFieldSpecified = value;
			}
		}

		public int numberBatchesQueued
		{
			get
			{
				return this.numberBatchesQueuedField;
			}
			set
			{
				this.numberBatchesQueuedField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberBatchesQueuedSpecified
		{
			get
			{
				return this.numberBatchesQueuedFieldSpecified;
			}
			set
			{
				this.numberBatchesQueuedFieldSpecified = value;
			}
		}

		public int numberBatchesInProgress
		{
			get
			{
				return this.numberBatchesInProgressField;
			}
			set
			{
				this.numberBatchesInProgressField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberBatchesInProgressSpecified
		{
			get
			{
				return this.numberBatchesInProgressFieldSpecified;
			}
			set
			{
				this.numberBatchesInProgressFieldSpecified = value;
			}
		}

		public int numberBatchesCompleted
		{
			get
			{
				return this.numberBatchesCompletedField;
			}
			set
			{
				this.numberBatchesCompletedField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberBatchesCompletedSpecified
		{
			get
			{
				return this.numberBatchesCompletedFieldSpecified;
			}
			set
			{
				this.numberBatchesCompletedFieldSpecified = value;
			}
		}

		public int numberBatchesFailed
		{
			get
			{
				return this.numberBatchesFailedField;
			}
			set
			{
				this.numberBatchesFailedField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberBatchesFailedSpecified
		{
			get
			{
				return this.numberBatchesFailedFieldSpecified;
			}
			set
			{
				this.numberBatchesFailedFieldSpecified = value;
			}
		}

		public int numberBatchesTotal
		{
			get
			{
				return this.numberBatchesTotalField;
			}
			set
			{
				this.numberBatchesTotalField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberBatchesTotalSpecified
		{
			get
			{
				return this.numberBatchesTotalFieldSpecified;
			}
			set
			{
				this.numberBatchesTotalFieldSpecified = value;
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

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberRecordsProcessedSpecified
		{
			get
			{
				return this.numberRecordsProcessedFieldSpecified;
			}
			set
			{
				this.numberRecordsProcessedFieldSpecified = value;
			}
		}

		public int numberRetries
		{
			get
			{
				return this.numberRetriesField;
			}
			set
			{
				this.numberRetriesField = value;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool numberRetriesSpecified
		{
			get
			{
				return this.numberRetriesFieldSpecified;
			}
			set
			{
				this.numberRetriesFieldSpecified = value;
			}
		}

		public string apiVersion
		{
			get
			{
				return this.apiVersionField;
			}
			set
			{
				this.apiVersionField = value;
			}
		}

		public string assignmentRuleId
		{
			get
			{
				return this.assignmentRuleIdField;
			}
			set
			{
				this.assignmentRuleIdField = value;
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
