namespace Devart.Data.Salesforce.Bulk.Api
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.force.com/2009/06/asyncapi/dataload")]
	public partial class ResultError
	{
		private string[] fieldsField;

        private string messageField;

        private StatusCode statusCodeField;


        [System.Xml.Serialization.XmlElementAttribute("fields", IsNullable=true)]
        public string[] fields
		{
			get
			{
				return this.fieldsField;
			}
			set
			{
				this.fieldsField = value;
			}
		}

		public string message
		{
			get
			{
				return this.messageField;
			}
			set
			{
				this.messageField = value;
			}
		}

		public StatusCode statusCode
		{
			get
			{
				return this.statusCodeField;
			}
			set
			{
				this.statusCodeField = value;
			}
		}
	}
}
