using System;
using System.Xml;
using System.Transactions;
using System.Data.Common;
using System.ComponentModel;

using Devart.Data;
using Devart.Common;

namespace Devart.Data.Internal.PartnerService
{
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class DescribeLayoutResult : object, global::System.ComponentModel.INotifyPropertyChanged {
    
    private DescribeLayout[] layoutsField;
    
    private RecordTypeMapping[] recordTypeMappingsField;
    
    private bool recordTypeSelectorRequiredField;
    
    [System.Xml.Serialization.XmlElementAttribute("layouts", Order=0)]
    public DescribeLayout[] layouts {
      get {
        return this.layoutsField;
      }
      set {
        this.layoutsField = value;
        this.RaisePropertyChanged("layouts");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("recordTypeMappings", Order=1)]
    public RecordTypeMapping[] recordTypeMappings {
      get {
        return this.recordTypeMappingsField;
      }
      set {
        this.recordTypeMappingsField = value;
        this.RaisePropertyChanged("recordTypeMappings");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    public bool recordTypeSelectorRequired {
      get {
        return this.recordTypeSelectorRequiredField;
      }
      set {
        this.recordTypeSelectorRequiredField = value;
        this.RaisePropertyChanged("recordTypeSelectorRequired");
      }
    }
    
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void RaisePropertyChanged(string propertyName) {
      global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if ((propertyChanged != null)) {
        propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class DescribeLayout : object, global::System.ComponentModel.INotifyPropertyChanged {
    
    private DescribeLayoutButton[] buttonLayoutSectionField;
    
    private DescribeLayoutSection[] detailLayoutSectionsField;
    
    private DescribeLayoutSection[] editLayoutSectionsField;
    
    private DescribeLayoutFeedFilter[] feedViewField;
    
    private DescribeLayoutSection highlightsPanelLayoutSectionField;
    
    private string idField;
    
    private DescribeQuickActionListItemResult[] quickActionListField;
    
    private DescribeRelatedContentItem[] relatedContentField;
    
    private RelatedList[] relatedListsField;
    
    private DescribeLayoutSaveOption[] saveOptionsField;
    
    [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
    [System.Xml.Serialization.XmlArrayItemAttribute("detailButtons", IsNullable=false)]
    public DescribeLayoutButton[] buttonLayoutSection {
      get {
        return this.buttonLayoutSectionField;
      }
      set {
        this.buttonLayoutSectionField = value;
        this.RaisePropertyChanged("buttonLayoutSection");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("detailLayoutSections", Order=1)]
    public DescribeLayoutSection[] detailLayoutSections {
      get {
        return this.detailLayoutSectionsField;
      }
      set {
        this.detailLayoutSectionsField = value;
        this.RaisePropertyChanged("detailLayoutSections");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("editLayoutSections", Order=2)]
    public DescribeLayoutSection[] editLayoutSections {
      get {
        return this.editLayoutSectionsField;
      }
      set {
        this.editLayoutSectionsField = value;
        this.RaisePropertyChanged("editLayoutSections");
      }
    }
    
    [System.Xml.Serialization.XmlArrayAttribute(Order=3)]
    [System.Xml.Serialization.XmlArrayItemAttribute("feedFilters", IsNullable=false)]
    public DescribeLayoutFeedFilter[] feedView {
      get {
        return this.feedViewField;
      }
      set {
        this.feedViewField = value;
        this.RaisePropertyChanged("feedView");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=4)]
    public DescribeLayoutSection highlightsPanelLayoutSection {
      get {
        return this.highlightsPanelLayoutSectionField;
      }
      set {
        this.highlightsPanelLayoutSectionField = value;
        this.RaisePropertyChanged("highlightsPanelLayoutSection");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
    public string id {
      get {
        return this.idField;
      }
      set {
        this.idField = value;
        this.RaisePropertyChanged("id");
      }
    }
    
    [System.Xml.Serialization.XmlArrayAttribute(Order=6)]
    [System.Xml.Serialization.XmlArrayItemAttribute("quickActionListItems", IsNullable=false)]
    public DescribeQuickActionListItemResult[] quickActionList {
      get {
        return this.quickActionListField;
      }
      set {
        this.quickActionListField = value;
        this.RaisePropertyChanged("quickActionList");
      }
    }
    
    [System.Xml.Serialization.XmlArrayAttribute(Order=7)]
    [System.Xml.Serialization.XmlArrayItemAttribute("relatedContentItems", IsNullable=false)]
    public DescribeRelatedContentItem[] relatedContent {
      get {
        return this.relatedContentField;
      }
      set {
        this.relatedContentField = value;
        this.RaisePropertyChanged("relatedContent");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("relatedLists", Order=8)]
    public RelatedList[] relatedLists {
      get {
        return this.relatedListsField;
      }
      set {
        this.relatedListsField = value;
        this.RaisePropertyChanged("relatedLists");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("saveOptions", Order=9)]
    public DescribeLayoutSaveOption[] saveOptions {
      get {
        return this.saveOptionsField;
      }
      set {
        this.saveOptionsField = value;
        this.RaisePropertyChanged("saveOptions");
      }
    }
    
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void RaisePropertyChanged(string propertyName) {
      global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if ((propertyChanged != null)) {
        propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class RecordTypeMapping : object, global::System.ComponentModel.INotifyPropertyChanged {
    
    private bool activeField;
    
    private bool availableField;
    
    private bool defaultRecordTypeMappingField;
    
    private string layoutIdField;
    
    private bool masterField;
    
    private string nameField;
    
    private PicklistForRecordType[] picklistsForRecordTypeField;
    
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
    public string layoutId {
      get {
        return this.layoutIdField;
      }
      set {
        this.layoutIdField = value;
        this.RaisePropertyChanged("layoutId");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=4)]
    public bool master {
      get {
        return this.masterField;
      }
      set {
        this.masterField = value;
        this.RaisePropertyChanged("master");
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
    
    [System.Xml.Serialization.XmlElementAttribute("picklistsForRecordType", IsNullable=true, Order=6)]
    public PicklistForRecordType[] picklistsForRecordType {
      get {
        return this.picklistsForRecordTypeField;
      }
      set {
        this.picklistsForRecordTypeField = value;
        this.RaisePropertyChanged("picklistsForRecordType");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
    public string recordTypeId {
      get {
        return this.recordTypeIdField;
      }
      set {
        this.recordTypeIdField = value;
        this.RaisePropertyChanged("recordTypeId");
      }
    }
    
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void RaisePropertyChanged(string propertyName) {
      global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if ((propertyChanged != null)) {
        propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class DescribeLayoutButton : object, global::System.ComponentModel.INotifyPropertyChanged {
    
    private System.Nullable<WebLinkWindowType> behaviorField;
    
    private bool behaviorFieldSpecified;
    
    private DescribeColor[] colorsField;
    
    private string contentField;
    
    private System.Nullable<WebLinkType> contentSourceField;
    
    private bool contentSourceFieldSpecified;
    
    private bool customField;
    
    private string encodingField;
    
    private System.Nullable<int> heightField;
    
    private bool heightFieldSpecified;
    
    private DescribeIcon[] iconsField;
    
    private string labelField;
    
    private System.Nullable<bool> menubarField;
    
    private string nameField;
    
    private bool overriddenField;
    
    private System.Nullable<bool> resizeableField;
    
    private System.Nullable<bool> scrollbarsField;
    
    private System.Nullable<bool> showsLocationField;
    
    private System.Nullable<bool> showsStatusField;
    
    private System.Nullable<bool> toolbarField;
    
    private string urlField;
    
    private System.Nullable<int> widthField;
    
    private bool widthFieldSpecified;
    
    private System.Nullable<WebLinkPosition> windowPositionField;
    
    private bool windowPositionFieldSpecified;
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
    public System.Nullable<WebLinkWindowType> behavior {
      get {
        return this.behaviorField;
      }
      set {
        this.behaviorField = value;
        this.RaisePropertyChanged("behavior");
      }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool behaviorSpecified {
      get {
        return this.behaviorFieldSpecified;
      }
      set {
        this.behaviorFieldSpecified = value;
        this.RaisePropertyChanged("behaviorSpecified");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("colors", Order=1)]
    public DescribeColor[] colors {
      get {
        return this.colorsField;
      }
      set {
        this.colorsField = value;
        this.RaisePropertyChanged("colors");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
    public string content {
      get {
        return this.contentField;
      }
      set {
        this.contentField = value;
        this.RaisePropertyChanged("content");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
    public System.Nullable<WebLinkType> contentSource {
      get {
        return this.contentSourceField;
      }
      set {
        this.contentSourceField = value;
        this.RaisePropertyChanged("contentSource");
      }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool contentSourceSpecified {
      get {
        return this.contentSourceFieldSpecified;
      }
      set {
        this.contentSourceFieldSpecified = value;
        this.RaisePropertyChanged("contentSourceSpecified");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=4)]
    public bool custom {
      get {
        return this.customField;
      }
      set {
        this.customField = value;
        this.RaisePropertyChanged("custom");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
    public string encoding {
      get {
        return this.encodingField;
      }
      set {
        this.encodingField = value;
        this.RaisePropertyChanged("encoding");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
    public System.Nullable<int> height {
      get {
        return this.heightField;
      }
      set {
        this.heightField = value;
        this.RaisePropertyChanged("height");
      }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool heightSpecified {
      get {
        return this.heightFieldSpecified;
      }
      set {
        this.heightFieldSpecified = value;
        this.RaisePropertyChanged("heightSpecified");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("icons", Order=7)]
    public DescribeIcon[] icons {
      get {
        return this.iconsField;
      }
      set {
        this.iconsField = value;
        this.RaisePropertyChanged("icons");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
    public string label {
      get {
        return this.labelField;
      }
      set {
        this.labelField = value;
        this.RaisePropertyChanged("label");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
    public System.Nullable<bool> menubar {
      get {
        return this.menubarField;
      }
      set {
        this.menubarField = value;
        this.RaisePropertyChanged("menubar");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
    public string name {
      get {
        return this.nameField;
      }
      set {
        this.nameField = value;
        this.RaisePropertyChanged("name");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=11)]
    public bool overridden {
      get {
        return this.overriddenField;
      }
      set {
        this.overriddenField = value;
        this.RaisePropertyChanged("overridden");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
    public System.Nullable<bool> resizeable {
      get {
        return this.resizeableField;
      }
      set {
        this.resizeableField = value;
        this.RaisePropertyChanged("resizeable");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
    public System.Nullable<bool> scrollbars {
      get {
        return this.scrollbarsField;
      }
      set {
        this.scrollbarsField = value;
        this.RaisePropertyChanged("scrollbars");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
    public System.Nullable<bool> showsLocation {
      get {
        return this.showsLocationField;
      }
      set {
        this.showsLocationField = value;
        this.RaisePropertyChanged("showsLocation");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
    public System.Nullable<bool> showsStatus {
      get {
        return this.showsStatusField;
      }
      set {
        this.showsStatusField = value;
        this.RaisePropertyChanged("showsStatus");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
    public System.Nullable<bool> toolbar {
      get {
        return this.toolbarField;
      }
      set {
        this.toolbarField = value;
        this.RaisePropertyChanged("toolbar");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=17)]
    public string url {
      get {
        return this.urlField;
      }
      set {
        this.urlField = value;
        this.RaisePropertyChanged("url");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=18)]
    public System.Nullable<int> width {
      get {
        return this.widthField;
      }
      set {
        this.widthField = value;
        this.RaisePropertyChanged("width");
      }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool widthSpecified {
      get {
        return this.widthFieldSpecified;
      }
      set {
        this.widthFieldSpecified = value;
        this.RaisePropertyChanged("widthSpecified");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
    public System.Nullable<WebLinkPosition> windowPosition {
      get {
        return this.windowPositionField;
      }
      set {
        this.windowPositionField = value;
        this.RaisePropertyChanged("windowPosition");
      }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool windowPositionSpecified {
      get {
        return this.windowPositionFieldSpecified;
      }
      set {
        this.windowPositionFieldSpecified = value;
        this.RaisePropertyChanged("windowPositionSpecified");
      }
    }
    
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void RaisePropertyChanged(string propertyName) {
      global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if ((propertyChanged != null)) {
        propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class DescribeLayoutSection : object, global::System.ComponentModel.INotifyPropertyChanged {
    
    private bool collapsedField;
    
    private int columnsField;
    
    private string headingField;
    
    private DescribeLayoutRow[] layoutRowsField;
    
    private string layoutSectionIdField;
    
    private string parentLayoutIdField;
    
    private int rowsField;
    
    private TabOrderType tabOrderField;
    
    private bool useCollapsibleSectionField;
    
    private bool useHeadingField;
    
    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public bool collapsed {
      get {
        return this.collapsedField;
      }
      set {
        this.collapsedField = value;
        this.RaisePropertyChanged("collapsed");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    public int columns {
      get {
        return this.columnsField;
      }
      set {
        this.columnsField = value;
        this.RaisePropertyChanged("columns");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
    public string heading {
      get {
        return this.headingField;
      }
      set {
        this.headingField = value;
        this.RaisePropertyChanged("heading");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("layoutRows", Order=3)]
    public DescribeLayoutRow[] layoutRows {
      get {
        return this.layoutRowsField;
      }
      set {
        this.layoutRowsField = value;
        this.RaisePropertyChanged("layoutRows");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
    public string layoutSectionId {
      get {
        return this.layoutSectionIdField;
      }
      set {
        this.layoutSectionIdField = value;
        this.RaisePropertyChanged("layoutSectionId");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=5)]
    public string parentLayoutId {
      get {
        return this.parentLayoutIdField;
      }
      set {
        this.parentLayoutIdField = value;
        this.RaisePropertyChanged("parentLayoutId");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=6)]
    public int rows {
      get {
        return this.rowsField;
      }
      set {
        this.rowsField = value;
        this.RaisePropertyChanged("rows");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=7)]
    public TabOrderType tabOrder {
      get {
        return this.tabOrderField;
      }
      set {
        this.tabOrderField = value;
        this.RaisePropertyChanged("tabOrder");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=8)]
    public bool useCollapsibleSection {
      get {
        return this.useCollapsibleSectionField;
      }
      set {
        this.useCollapsibleSectionField = value;
        this.RaisePropertyChanged("useCollapsibleSection");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=9)]
    public bool useHeading {
      get {
        return this.useHeadingField;
      }
      set {
        this.useHeadingField = value;
        this.RaisePropertyChanged("useHeading");
      }
    }
    
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void RaisePropertyChanged(string propertyName) {
      global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if ((propertyChanged != null)) {
        propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class DescribeLayoutFeedFilter : object, global::System.ComponentModel.INotifyPropertyChanged {
    
    private string labelField;
    
    private string nameField;
    
    private FeedLayoutFilterType typeField;
    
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
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    public FeedLayoutFilterType type {
      get {
        return this.typeField;
      }
      set {
        this.typeField = value;
        this.RaisePropertyChanged("type");
      }
    }
    
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void RaisePropertyChanged(string propertyName) {
      global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if ((propertyChanged != null)) {
        propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
  
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:partner.soap.sforce.com")]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class DescribeQuickActionListItemResult : object, global::System.ComponentModel.INotifyPropertyChanged {
    
    private System.Nullable<ShareAccessLevel> accessLevelRequiredField;
    
    private DescribeColor[] colorsField;
    
    private string iconUrlField;
    
    private DescribeIcon[] iconsField;
    
    private string labelField;
    
    private string miniIconUrlField;
    
    private string quickActionNameField;
    
    private string targetSobjectTypeField;
    
    private string typeField;
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
    public System.Nullable<ShareAccessLevel> accessLevelRequired {
      get {
        return this.accessLevelRequiredField;
      }
      set {
        this.accessLevelRequiredField = value;
        this.RaisePropertyChanged("accessLevelRequired");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("colors", Order=1)]
    public DescribeColor[] colors {
      get {
        return this.colorsField;
      }
      set {
        this.colorsField = value;
        this.RaisePropertyChanged("colors");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
    public string iconUrl {
      get {
        return this.iconUrlField;
      }
      set {
        this.iconUrlField = value;
        this.RaisePropertyChanged("iconUrl");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("icons", Order=3)]
    public DescribeIcon[] icons {
      get {
        return this.iconsField;
      }
      set {
        this.iconsField = value;
        this.RaisePropertyChanged("icons");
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
    public string miniIconUrl {
      get {
        return this.miniIconUrlField;
      }
      set {
        this.miniIconUrlField = value;
        this.RaisePropertyChanged("miniIconUrl");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=6)]
    public string quickActionName {
      get {
        return this.quickActionNameField;
      }
      set {
        this.quickActionNameField = value;
        this.RaisePropertyChanged("quickActionName");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
    public string targetSobjectType {
      get {
        return this.targetSobjectTypeField;
      }
      set {
        this.targetSobjectTypeField = value;
        this.RaisePropertyChanged("targetSobjectType");
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=8)]
    public string type {
      get {
        return this.typeField;
      }
      set {
        this.typeField = value;
        this.RaisePropertyChanged("type");
      }
    }
    
    public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    protected void RaisePropertyChanged(string propertyName) {
      global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if ((propertyChanged != null)) {
        propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
