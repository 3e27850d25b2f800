namespace Devart.Data.Internal.PartnerService {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class DescribeGlobalResult : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string encodingField;
        
        private int maxBatchSizeField;
        
        private DescribeGlobalSObjectResult[] sobjectsField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string encoding {
            get {
                return this.encodingField;
            }
            set {
                this.encodingField = value;
                RaisePropertyChanged("encoding");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int maxBatchSize {
            get {
                return this.maxBatchSizeField;
            }
            set {
                this.maxBatchSizeField = value;
                RaisePropertyChanged("maxBatchSize");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("sobjects", Order=2)]
        public DescribeGlobalSObjectResult[] sobjects {
            get {
                return this.sobjectsField;
            }
            set {
                this.sobjectsField = value;
                RaisePropertyChanged("sobjects");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
