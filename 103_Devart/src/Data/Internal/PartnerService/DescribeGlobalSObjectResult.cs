namespace Devart.Data.Internal.PartnerService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class DescribeGlobalSObjectResult : object, System.ComponentModel.INotifyPropertyChanged {
        private bool activateableField;
        private bool createableField;
        private bool customField;
        private bool customSettingField;
        private bool deletableField;
        private bool deprecatedAndHiddenField;
        private bool feedEnabledField;
        private bool hasSubtypesField;
        private bool idEnabledField;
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
                this.RaisePropertyChanged("activateable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool createable {
            get {
                return this.createableField;
            }
            set {
                this.createableField = value;
                this.RaisePropertyChanged("createable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool custom {
            get {
                return this.customField;
            }
            set {
                this.customField = value;
                this.RaisePropertyChanged("custom");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool customSetting {
            get {
                return this.customSettingField;
            }
            set {
                this.customSettingField = value;
                this.RaisePropertyChanged("customSetting");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool deletable {
            get {
                return this.deletableField;
            }
            set {
                this.deletableField = value;
                this.RaisePropertyChanged("deletable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool deprecatedAndHidden {
            get {
                return this.deprecatedAndHiddenField;
            }
            set {
                this.deprecatedAndHiddenField = value;
                this.RaisePropertyChanged("deprecatedAndHidden");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool feedEnabled {
            get {
                return this.feedEnabledField;
            }
            set {
                this.feedEnabledField = value;
                this.RaisePropertyChanged("feedEnabled");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool hasSubtypes {
            get {
                return this.hasSubtypesField;
            }
            set {
                this.hasSubtypesField = value;
                this.RaisePropertyChanged("hasSubtypes");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool idEnabled {
            get {
                return this.idEnabledField;
            }
            set {
                this.idEnabledField = value;
                this.RaisePropertyChanged("idEnabled");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool isSubtype {
            get {
                return this.isSubtypeField;
            }
            set {
                this.isSubtypeField = value;
                this.RaisePropertyChanged("isSubtype");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public string keyPrefix {
            get {
                return this.keyPrefixField;
            }
            set {
                this.keyPrefixField = value;
                this.RaisePropertyChanged("keyPrefix");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("label");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string labelPlural {
            get {
                return this.labelPluralField;
            }
            set {
                this.labelPluralField = value;
                this.RaisePropertyChanged("labelPlural");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public bool layoutable {
            get {
                return this.layoutableField;
            }
            set {
                this.layoutableField = value;
                this.RaisePropertyChanged("layoutable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool mergeable {
            get {
                return this.mergeableField;
            }
            set {
                this.mergeableField = value;
                this.RaisePropertyChanged("mergeable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public bool mruEnabled {
            get {
                return this.mruEnabledField;
            }
            set {
                this.mruEnabledField = value;
                this.RaisePropertyChanged("mruEnabled");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public bool queryable {
            get {
                return this.queryableField;
            }
            set {
                this.queryableField = value;
                this.RaisePropertyChanged("queryable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool replicateable {
            get {
                return this.replicateableField;
            }
            set {
                this.replicateableField = value;
                this.RaisePropertyChanged("replicateable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public bool retrieveable {
            get {
                return this.retrieveableField;
            }
            set {
                this.retrieveableField = value;
                this.RaisePropertyChanged("retrieveable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public bool searchable {
            get {
                return this.searchableField;
            }
            set {
                this.searchableField = value;
                this.RaisePropertyChanged("searchable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public bool triggerable {
            get {
                return this.triggerableField;
            }
            set {
                this.triggerableField = value;
                this.RaisePropertyChanged("triggerable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public bool undeletable {
            get {
                return this.undeletableField;
            }
            set {
                this.undeletableField = value;
                this.RaisePropertyChanged("undeletable");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool updateable {
            get {
                return this.updateableField;
            }
            set {
                this.updateableField = value;
                this.RaisePropertyChanged("updateable");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
