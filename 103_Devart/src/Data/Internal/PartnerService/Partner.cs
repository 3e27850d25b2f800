namespace Devart.Data.Internal.PartnerService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeAvailableQuickActions", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeAvailableQuickActionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string contextType;
        
        public describeAvailableQuickActionsRequest() {
        }
        
        public describeAvailableQuickActionsRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions, string contextType) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.contextType = contextType;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="retrieveQuickActionTemplatesResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class retrieveQuickActionTemplatesResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.QuickActionTemplateResult[] result;
        
        public retrieveQuickActionTemplatesResponse() {
        }
        
        public retrieveQuickActionTemplatesResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.QuickActionTemplateResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="retrieveQuickActionTemplates", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class retrieveQuickActionTemplatesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("quickActionNames")]
        public string[] quickActionNames;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string contextId;
        
        public retrieveQuickActionTemplatesRequest() {
        }
        
        public retrieveQuickActionTemplatesRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions, string[] quickActionNames, string contextId) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.quickActionNames = quickActionNames;
            this.contextId = contextId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeVisualForceResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeVisualForceResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.DescribeVisualForceResult result;
        
        public describeVisualForceResponse() {
        }
        
        public describeVisualForceResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.DescribeVisualForceResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeVisualForce", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeVisualForceRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public bool includeAllDetails;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string namespacePrefix;
        
        public describeVisualForceRequest() {
        }
        
        public describeVisualForceRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, bool includeAllDetails, string namespacePrefix) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.PackageVersionHeader = PackageVersionHeader;
            this.includeAllDetails = includeAllDetails;
            this.namespacePrefix = namespacePrefix;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findDuplicatesResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class findDuplicatesResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.FindDuplicatesResult[] result;
        
        public findDuplicatesResponse() {
        }
        
        public findDuplicatesResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.FindDuplicatesResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findDuplicates", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class findDuplicatesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.DuplicateRuleHeader DuplicateRuleHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("sObjects")]
        public Devart.Data.Internal.PartnerService.sObject[] sObjects;
        
        public findDuplicatesRequest() {
        }
        
        public findDuplicatesRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, Devart.Data.Internal.PartnerService.DuplicateRuleHeader DuplicateRuleHeader, Devart.Data.Internal.PartnerService.sObject[] sObjects) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.PackageVersionHeader = PackageVersionHeader;
            this.DuplicateRuleHeader = DuplicateRuleHeader;
            this.sObjects = sObjects;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findDuplicatesByIdsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class findDuplicatesByIdsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.FindDuplicatesResult[] result;
        
        public findDuplicatesByIdsResponse() {
        }
        
        public findDuplicatesByIdsResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.FindDuplicatesResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findDuplicatesByIds", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class findDuplicatesByIdsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.DuplicateRuleHeader DuplicateRuleHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ids")]
        public string[] ids;
        
        public findDuplicatesByIdsRequest() {
        }
        
        public findDuplicatesByIdsRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, Devart.Data.Internal.PartnerService.DuplicateRuleHeader DuplicateRuleHeader, string[] ids) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.PackageVersionHeader = PackageVersionHeader;
            this.DuplicateRuleHeader = DuplicateRuleHeader;
            this.ids = ids;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeNounsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeNounsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result", IsNullable=true)]
        public Devart.Data.Internal.PartnerService.DescribeNounResult[] result;
        
        public describeNounsResponse() {
        }
        
        public describeNounsResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.DescribeNounResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeNouns", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeNounsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("nouns")]
        public string[] nouns;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
        public bool onlyRenamed;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=2)]
        public bool includeFields;
        
        public describeNounsRequest() {
        }
        
        public describeNounsRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions, string[] nouns, bool onlyRenamed, bool includeFields) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.nouns = nouns;
            this.onlyRenamed = onlyRenamed;
            this.includeFields = includeFields;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class ActionOverride : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string formFactorField;
        
        private bool isAvailableInTouchField;
        
        private string nameField;
        
        private string pageIdField;
        
        private string urlField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string formFactor {
            get {
                return this.formFactorField;
            }
            set {
                this.formFactorField = value;
                this.RaisePropertyChanged("formFactor");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool isAvailableInTouch {
            get {
                return this.isAvailableInTouchField;
            }
            set {
                this.isAvailableInTouchField = value;
                this.RaisePropertyChanged("isAvailableInTouch");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string pageId {
            get {
                return this.pageIdField;
            }
            set {
                this.pageIdField = value;
                this.RaisePropertyChanged("pageId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
                this.RaisePropertyChanged("url");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class NamedLayoutInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class RecordTypeInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool activeField;
        
        private bool availableField;
        
        private bool defaultRecordTypeMappingField;
        
        private bool masterField;
        
        private string nameField;
        
        private string recordTypeIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
                this.RaisePropertyChanged("active");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool available {
            get {
                return this.availableField;
            }
            set {
                this.availableField = value;
                this.RaisePropertyChanged("available");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool defaultRecordTypeMapping {
            get {
                return this.defaultRecordTypeMappingField;
            }
            set {
                this.defaultRecordTypeMappingField = value;
                this.RaisePropertyChanged("defaultRecordTypeMapping");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool master {
            get {
                return this.masterField;
            }
            set {
                this.masterField = value;
                this.RaisePropertyChanged("master");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string recordTypeId {
            get {
                return this.recordTypeIdField;
            }
            set {
                this.recordTypeIdField = value;
                this.RaisePropertyChanged("recordTypeId");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class ScopeInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string labelField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("label");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class FilteredLookupInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] controllingFieldsField;
        
        private bool dependentField;
        
        private bool optionalFilterField;
        
        [System.Xml.Serialization.XmlElementAttribute("controllingFields", Order=0)]
        public string[] controllingFields {
            get {
                return this.controllingFieldsField;
            }
            set {
                this.controllingFieldsField = value;
                this.RaisePropertyChanged("controllingFields");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool dependent {
            get {
                return this.dependentField;
            }
            set {
                this.dependentField = value;
                this.RaisePropertyChanged("dependent");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool optionalFilter {
            get {
                return this.optionalFilterField;
            }
            set {
                this.optionalFilterField = value;
                this.RaisePropertyChanged("optionalFilter");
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
