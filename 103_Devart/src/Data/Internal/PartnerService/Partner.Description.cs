using System.Diagnostics;
using System.Xml.Serialization;

namespace Devart.Data.Internal.PartnerService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
    public class DescribeCompactLayoutsResult : object, System.ComponentModel.INotifyPropertyChanged {
        
        private DescribeCompactLayout[] compactLayoutsField;
        
        private string defaultCompactLayoutIdField;
        
        private RecordTypeCompactLayoutMapping[] recordTypeCompactLayoutMappingsField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute("compactLayouts", Order=0)]
        public DescribeCompactLayout[] compactLayouts {
            get {
                return this.compactLayoutsField;
            }
            set {
                this.compactLayoutsField = value;
                this.RaisePropertyChanged("compactLayouts");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string defaultCompactLayoutId {
            get {
                return this.defaultCompactLayoutIdField;
            }
            set {
                this.defaultCompactLayoutIdField = value;
                this.RaisePropertyChanged("defaultCompactLayoutId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("recordTypeCompactLayoutMappings", Order=2)]
        public RecordTypeCompactLayoutMapping[] recordTypeCompactLayoutMappings {
            get {
                return this.recordTypeCompactLayoutMappingsField;
            }
            set {
                this.recordTypeCompactLayoutMappingsField = value;
                this.RaisePropertyChanged("recordTypeCompactLayoutMappings");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class DescribeCompactLayout : object, System.ComponentModel.INotifyPropertyChanged {
        
        private DescribeLayoutButton[] actionsField;
        
        private DescribeLayoutItem[] fieldItemsField;
        
        private string idField;
        
        private DescribeLayoutItem[] imageItemsField;
        
        private string labelField;
        
        private string nameField;
        
        private string objectTypeField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute("actions", Order=0)]
        public DescribeLayoutButton[] actions {
            get {
                return this.actionsField;
            }
            set {
                this.actionsField = value;
                this.RaisePropertyChanged("actions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("fieldItems", Order=1)]
        public DescribeLayoutItem[] fieldItems {
            get {
                return this.fieldItemsField;
            }
            set {
                this.fieldItemsField = value;
                this.RaisePropertyChanged("fieldItems");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("id");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("imageItems", Order=3)]
        public DescribeLayoutItem[] imageItems {
            get {
                return this.imageItemsField;
            }
            set {
                this.imageItemsField = value;
                this.RaisePropertyChanged("imageItems");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("label");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string objectType {
            get {
                return this.objectTypeField;
            }
            set {
                this.objectTypeField = value;
                this.RaisePropertyChanged("objectType");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class RecordTypeCompactLayoutMapping : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool availableField;
        
        private string compactLayoutIdField;
        
        private string compactLayoutNameField;
        
        private string recordTypeIdField;
        
        private string recordTypeNameField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool available {
            get {
                return this.availableField;
            }
            set {
                this.availableField = value;
                this.RaisePropertyChanged("available");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string compactLayoutId {
            get {
                return this.compactLayoutIdField;
            }
            set {
                this.compactLayoutIdField = value;
                this.RaisePropertyChanged("compactLayoutId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string compactLayoutName {
            get {
                return this.compactLayoutNameField;
            }
            set {
                this.compactLayoutNameField = value;
                this.RaisePropertyChanged("compactLayoutName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string recordTypeId {
            get {
                return this.recordTypeIdField;
            }
            set {
                this.recordTypeIdField = value;
                this.RaisePropertyChanged("recordTypeId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string recordTypeName {
            get {
                return this.recordTypeNameField;
            }
            set {
                this.recordTypeNameField = value;
                this.RaisePropertyChanged("recordTypeName");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class DescribePathAssistant : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool activeField;
        
        private string apiNameField;
        
        private string labelField;
        
        private string pathPicklistFieldField;
        
        private PicklistForRecordType[] picklistsForRecordTypeField;
        
        private string recordTypeIdField;
        
        private DescribePathAssistantStep[] stepsField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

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
        public string apiName {
            get {
                return this.apiNameField;
            }
            set {
                this.apiNameField = value;
                this.RaisePropertyChanged("apiName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("label");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string pathPicklistField {
            get {
                return this.pathPicklistFieldField;
            }
            set {
                this.pathPicklistFieldField = value;
                this.RaisePropertyChanged("pathPicklistField");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("picklistsForRecordType", IsNullable=true, Order=4)]
        public PicklistForRecordType[] picklistsForRecordType {
            get {
                return this.picklistsForRecordTypeField;
            }
            set {
                this.picklistsForRecordTypeField = value;
                this.RaisePropertyChanged("picklistsForRecordType");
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
        
        [System.Xml.Serialization.XmlElementAttribute("steps", Order=6)]
        public DescribePathAssistantStep[] steps {
            get {
                return this.stepsField;
            }
            set {
                this.stepsField = value;
                this.RaisePropertyChanged("steps");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class DescribePathAssistantStep : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool closedField;
        
        private bool convertedField;
        
        private DescribePathAssistantField[] fieldsField;
        
        private string infoField;
        
        private DescribeLayoutSection layoutSectionField;
        
        private string picklistLabelField;
        
        private string picklistValueField;
        
        private bool wonField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool closed {
            get {
                return this.closedField;
            }
            set {
                this.closedField = value;
                this.RaisePropertyChanged("closed");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool converted {
            get {
                return this.convertedField;
            }
            set {
                this.convertedField = value;
                this.RaisePropertyChanged("converted");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("fields", Order=2)]
        public DescribePathAssistantField[] fields {
            get {
                return this.fieldsField;
            }
            set {
                this.fieldsField = value;
                this.RaisePropertyChanged("fields");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
                this.RaisePropertyChanged("info");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public DescribeLayoutSection layoutSection {
            get {
                return this.layoutSectionField;
            }
            set {
                this.layoutSectionField = value;
                this.RaisePropertyChanged("layoutSection");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string picklistLabel {
            get {
                return this.picklistLabelField;
            }
            set {
                this.picklistLabelField = value;
                this.RaisePropertyChanged("picklistLabel");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string picklistValue {
            get {
                return this.picklistValueField;
            }
            set {
                this.picklistValueField = value;
                this.RaisePropertyChanged("picklistValue");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool won {
            get {
                return this.wonField;
            }
            set {
                this.wonField = value;
                this.RaisePropertyChanged("won");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class DescribePathAssistantField : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string apiNameField;
        
        private string labelField;
        
        private bool readOnlyField;
        
        private bool requiredField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string apiName {
            get {
                return this.apiNameField;
            }
            set {
                this.apiNameField = value;
                this.RaisePropertyChanged("apiName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("label");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool readOnly {
            get {
                return this.readOnlyField;
            }
            set {
                this.readOnlyField = value;
                this.RaisePropertyChanged("readOnly");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool required {
            get {
                return this.requiredField;
            }
            set {
                this.requiredField = value;
                this.RaisePropertyChanged("required");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class DescribeApprovalLayout : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string idField;
        
        private string labelField;
        
        private DescribeLayoutItem[] layoutItemsField;
        
        private string nameField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("id");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
                this.RaisePropertyChanged("label");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("layoutItems", Order=2)]
        public DescribeLayoutItem[] layoutItems {
            get {
                return this.layoutItemsField;
            }
            set {
                this.layoutItemsField = value;
                this.RaisePropertyChanged("layoutItems");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class DescribeSoqlListViewParams : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string developerNameOrIdField;
        
        private string sobjectTypeField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string developerNameOrId {
            get {
                return this.developerNameOrIdField;
            }
            set {
                this.developerNameOrIdField = value;
                this.RaisePropertyChanged("developerNameOrId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string sobjectType {
            get {
                return this.sobjectTypeField;
            }
            set {
                this.sobjectTypeField = value;
                this.RaisePropertyChanged("sobjectType");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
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
    public class DescribeSoqlListView : object, System.ComponentModel.INotifyPropertyChanged {
        
        private ListViewColumn[] columnsField;
        
        private string idField;
        
        private ListViewOrderBy[] orderByField;
        
        private string queryField;
        
        private string scopeField;
        
        private string sobjectTypeField;
        
        private SoqlWhereCondition whereConditionField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        [System.Xml.Serialization.XmlElementAttribute("columns", Order=0)]
        public ListViewColumn[] columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
                this.RaisePropertyChanged("columns");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
                this.RaisePropertyChanged("id");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("orderBy", Order=2)]
        public ListViewOrderBy[] orderBy {
            get {
                return this.orderByField;
            }
            set {
                this.orderByField = value;
                this.RaisePropertyChanged("orderBy");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string query {
            get {
                return this.queryField;
            }
            set {
                this.queryField = value;
                this.RaisePropertyChanged("query");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string scope {
            get {
                return this.scopeField;
            }
            set {
                this.scopeField = value;
                this.RaisePropertyChanged("scope");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string sobjectType {
            get {
                return this.sobjectTypeField;
            }
            set {
                this.sobjectTypeField = value;
                this.RaisePropertyChanged("sobjectType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public SoqlWhereCondition whereCondition {
            get {
                return this.whereConditionField;
            }
            set {
                this.whereConditionField = value;
                this.RaisePropertyChanged("whereCondition");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, original);
                } while ((object)current != (object)original);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler original;
                do {
                    original = current;
                    System.ComponentModel.PropertyChangedEventHandler reduced = (System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(original, value));
                    current = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, reduced, original);
                } while ((object)current != (object)original);
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
