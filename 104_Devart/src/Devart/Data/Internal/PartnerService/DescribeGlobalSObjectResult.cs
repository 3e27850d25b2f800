namespace Devart.Data.Internal.PartnerService {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class DescribeGlobalSObjectResult : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool activateableField;
        
        private string associateEntityTypeField;
        
        private string associateParentEntityField;
        
        private bool createableField;
        
        private bool customField;
        
        private bool customSettingField;
        
        private bool dataTranslationEnabledField;
        
        private bool dataTranslationEnabledFieldSpecified;
        
        private bool deepCloneableField;
        
        private bool deletableField;
        
        private bool deprecatedAndHiddenField;
        
        private bool feedEnabledField;
        
        private bool hasSubtypesField;
        
        private bool idEnabledField;
        
        private bool isInterfaceField;
        
        private bool isSubtypeField;
        
        private string keyPrefixField;
        
        private string labelField;
        
        private string labelPluralField;
        
        private bool layoutableField;
        
        private bool mergeableField;
        
        private bool mruEnabledField;
        
        private string nameField;
        
        private bool queryableField;
        
        private bool replicateableField;
        
        private bool retrieveableField;
        
        private bool searchableField;
        
        private bool triggerableField;
        
        private bool undeletableField;
        
        private bool updateableField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool activateable {
            get {
                return this.activateableField;
            }
            set {
                this.activateableField = value;
                RaisePropertyChanged("activateable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string associateEntityType {
            get {
                return this.associateEntityTypeField;
            }
            set {
                this.associateEntityTypeField = value;
                RaisePropertyChanged("associateEntityType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string associateParentEntity {
            get {
                return this.associateParentEntityField;
            }
            set {
                this.associateParentEntityField = value;
                RaisePropertyChanged("associateParentEntity");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool createable {
            get {
                return this.createableField;
            }
            set {
                this.createableField = value;
                RaisePropertyChanged("createable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool custom {
            get {
                return this.customField;
            }
            set {
                this.customField = value;
                RaisePropertyChanged("custom");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool customSetting {
            get {
                return this.customSettingField;
            }
            set {
                this.customSettingField = value;
                RaisePropertyChanged("customSetting");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool dataTranslationEnabled {
            get {
                return this.dataTranslationEnabledField;
            }
            set {
                this.dataTranslationEnabledField = value;
                RaisePropertyChanged("dataTranslationEnabled");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dataTranslationEnabledSpecified {
            get {
                return this.dataTranslationEnabledFieldSpecified;
            }
            set {
                this.dataTranslationEnabledFieldSpecified = value;
                RaisePropertyChanged("dataTranslationEnabledSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool deepCloneable {
            get {
                return this.deepCloneableField;
            }
            set {
                this.deepCloneableField = value;
                RaisePropertyChanged("deepCloneable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool deletable {
            get {
                return this.deletableField;
            }
            set {
                this.deletableField = value;
                RaisePropertyChanged("deletable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool deprecatedAndHidden {
            get {
                return this.deprecatedAndHiddenField;
            }
            set {
                this.deprecatedAndHiddenField = value;
                RaisePropertyChanged("deprecatedAndHidden");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public bool feedEnabled {
            get {
                return this.feedEnabledField;
            }
            set {
                this.feedEnabledField = value;
                RaisePropertyChanged("feedEnabled");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public bool hasSubtypes {
            get {
                return this.hasSubtypesField;
            }
            set {
                this.hasSubtypesField = value;
                RaisePropertyChanged("hasSubtypes");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public bool idEnabled {
            get {
                return this.idEnabledField;
            }
            set {
                this.idEnabledField = value;
                RaisePropertyChanged("idEnabled");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public bool isInterface {
            get {
                return this.isInterfaceField;
            }
            set {
                this.isInterfaceField = value;
                RaisePropertyChanged("isInterface");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool isSubtype {
            get {
                return this.isSubtypeField;
            }
            set {
                this.isSubtypeField = value;
                RaisePropertyChanged("isSubtype");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public string keyPrefix {
            get {
                return this.keyPrefixField;
            }
            set {
                this.keyPrefixField = value;
                RaisePropertyChanged("keyPrefix");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                RaisePropertyChanged("label");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string labelPlural {
            get {
                return this.labelPluralField;
            }
            set {
                this.labelPluralField = value;
                RaisePropertyChanged("labelPlural");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool layoutable {
            get {
                return this.layoutableField;
            }
            set {
                this.layoutableField = value;
                RaisePropertyChanged("layoutable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public bool mergeable {
            get {
                return this.mergeableField;
            }
            set {
                this.mergeableField = value;
                RaisePropertyChanged("mergeable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public bool mruEnabled {
            get {
                return this.mruEnabledField;
            }
            set {
                this.mruEnabledField = value;
                RaisePropertyChanged("mruEnabled");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                RaisePropertyChanged("name");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public bool queryable {
            get {
                return this.queryableField;
            }
            set {
                this.queryableField = value;
                RaisePropertyChanged("queryable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool replicateable {
            get {
                return this.replicateableField;
            }
            set {
                this.replicateableField = value;
                RaisePropertyChanged("replicateable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public bool retrieveable {
            get {
                return this.retrieveableField;
            }
            set {
                this.retrieveableField = value;
                RaisePropertyChanged("retrieveable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public bool searchable {
            get {
                return this.searchableField;
            }
            set {
                this.searchableField = value;
                RaisePropertyChanged("searchable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public bool triggerable {
            get {
                return this.triggerableField;
            }
            set {
                this.triggerableField = value;
                RaisePropertyChanged("triggerable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public bool undeletable {
            get {
                return this.undeletableField;
            }
            set {
                this.undeletableField = value;
                RaisePropertyChanged("undeletable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public bool updateable {
            get {
                return this.updateableField;
            }
            set {
                this.updateableField = value;
                RaisePropertyChanged("updateable");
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
