namespace Devart.Data.Salesforce.Bulk.Api
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.force.com/2009/06/asyncapi/dataload")]
	public partial class Result
	{
		private ResultError[] errorsField;

        private string idField;

        private bool successField;

        private bool createdField;


        [System.Xml.Serialization.XmlElementAttribute("errors")]
        public ResultError[] errors
		{
			get
			{
				return this.errorsField;
			}
			set
			{
				this.errorsField = value;
			}
		}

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

		public bool success
		{
			get
			{
				return this.successField;
			}
			set
			{
				this.successField = value;
			}
		}

		public bool created
		{
			get
			{
				return this.createdField;
			}
			set
			{
				this.createdField = value;
			}
		}
	}
}
