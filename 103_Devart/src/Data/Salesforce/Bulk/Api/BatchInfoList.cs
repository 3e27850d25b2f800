namespace Devart.Data.Salesforce.Bulk.Api
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.force.com/2009/06/asyncapi/dataload")]
	[System.Xml.Serialization.XmlRootAttribute("batchInfoList", Namespace="http://www.force.com/2009/06/asyncapi/dataload", IsNullable=false)]
	public partial class BatchInfoList
	{
		private BatchInfo[] batchInfoField;


		[System.Xml.Serialization.XmlElementAttribute("batchInfo")]
		public BatchInfo[] batchInfo
		{
			get
			{
				return this.batchInfoField;
			}
			set
			{
				this.batchInfoField = value;
			}
		}
	}
}
