using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Devart.Data.Internal.PartnerService
{
  [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.9037.0")]
  [Serializable]
  [XmlType(Namespace = "urn:partner.soap.sforce.com")]
  [DebuggerStepThrough]
  [System.ComponentModel.DesignerCategory("code")]
  public class DescribeSObjectResult : INotifyPropertyChanged
  {
    private ActionOverride[] actionOverridesField;
    private bool activateableField;
    private string associateEntityTypeField;
    private string associateParentEntityField;
    private ChildRelationship[] childRelationshipsField;
    private bool compactLayoutableField;
    private bool createableField;
    private bool customField;
    private bool customSettingField;
    private bool dataTranslationEnabledField;
    private bool dataTranslationEnabledFieldSpecified;
    private bool deepCloneableField;
    private string defaultImplementationField;
    private bool deletableField;
    private bool deprecatedAndHiddenField;
    private bool feedEnabledField;
    private Field[] fieldsField;
    private bool hasSubtypesField;
    private bool idEnabledField;
    private string implementedByField;
    private string implementsInterfacesField;
    private bool isInterfaceField;
    private bool isSubtypeField;
    private string keyPrefixField;
    private string labelField;
    private string labelPluralField;
    private bool layoutableField;
    private bool mergeableField;
    private bool mruEnabledField;
    private string nameField;
    private NamedLayoutInfo[] namedLayoutInfosField;
    private string networkScopeFieldNameField;
    private bool queryableField;
    private RecordTypeInfo[] recordTypeInfosField;
    private bool replicateableField;
    private bool retrieveableField;
    private bool searchLayoutableField;
    private bool searchLayoutableFieldSpecified;
    private bool searchableField;
    private ScopeInfo[] supportedScopesField;
    private bool triggerableField;
    private bool triggerableFieldSpecified;
    private bool undeletableField;
    private bool updateableField;
    private string urlDetailField;
    private string urlEditField;
    private string urlNewField;

    [XmlElement("actionOverrides", IsNullable = true, Order = 0)]
    public ActionOverride[] actionOverrides
    {
      get
      {
        return this.actionOverridesField;
      }
      set
      {
        this.actionOverridesField = value;
        this.RaisePropertyChanged("actionOverrides");
      }
    }

    [XmlElement(Order = 1)]
    public bool activateable
    {
      get
      {
        return this.activateableField;
      }
      set
      {
        this.activateableField = value;
        this.RaisePropertyChanged("activateable");
      }
    }

    [XmlElement(IsNullable = true, Order = 2)]
    public string associateEntityType
    {
      get
      {
        return this.associateEntityTypeField;
      }
      set
      {
        this.associateEntityTypeField = value;
        this.RaisePropertyChanged("associateEntityType");
      }
    }

    [XmlElement(IsNullable = true, Order = 3)]
    public string associateParentEntity
    {
      get
      {
        return this.associateParentEntityField;
      }
      set
      {
        this.associateParentEntityField = value;
        this.RaisePropertyChanged("associateParentEntity");
      }
    }

    [XmlElement("childRelationships", Order = 4)]
    public ChildRelationship[] childRelationships
    {
      get
      {
        return this.childRelationshipsField;
      }
      set
      {
        this.childRelationshipsField = value;
        this.RaisePropertyChanged("childRelationships");
      }
    }

    [XmlElement(Order = 5)]
    public bool compactLayoutable
    {
      get
      {
        return this.compactLayoutableField;
      }
      set
      {
        this.compactLayoutableField = value;
        this.RaisePropertyChanged("compactLayoutable");
      }
    }

    [XmlElement(Order = 6)]
    public bool createable
    {
      get
      {
        return this.createableField;
      }
      set
      {
        this.createableField = value;
        this.RaisePropertyChanged("createable");
      }
    }

    [XmlElement(Order = 7)]
    public bool custom
    {
      get
      {
        return this.customField;
      }
      set
      {
        this.customField = value;
        this.RaisePropertyChanged("custom");
      }
    }

    [XmlElement(Order = 8)]
    public bool customSetting
    {
      get
      {
        return this.customSettingField;
      }
      set
      {
        this.customSettingField = value;
        this.RaisePropertyChanged("customSetting");
      }
    }

    [XmlElement(Order = 9)]
    public bool dataTranslationEnabled
    {
      get
      {
        return this.dataTranslationEnabledField;
      }
      set
      {
        this.dataTranslationEnabledField = value;
        this.RaisePropertyChanged("dataTranslationEnabled");
      }
    }

    [XmlIgnore]
    public bool dataTranslationEnabledSpecified
    {
      get
      {
        return this.dataTranslationEnabledFieldSpecified;
      }
      set
      {
        this.dataTranslationEnabledFieldSpecified = value;
        this.RaisePropertyChanged("dataTranslationEnabledSpecified");
      }
    }

    [XmlElement(Order = 10)]
    public bool deepCloneable
    {
      get
      {
        return this.deepCloneableField;
      }
      set
      {
        this.deepCloneableField = value;
        this.RaisePropertyChanged("deepCloneable");
      }
    }

    [XmlElement(IsNullable = true, Order = 11)]
    public string defaultImplementation
    {
      get
      {
        return this.defaultImplementationField;
      }
      set
      {
        this.defaultImplementationField = value;
        this.RaisePropertyChanged("defaultImplementation");
      }
    }

    [XmlElement(Order = 12)]
    public bool deletable
    {
      get
      {
        return this.deletableField;
      }
      set
      {
        this.deletableField = value;
        this.RaisePropertyChanged("deletable");
      }
    }

    [XmlElement(Order = 13)]
    public bool deprecatedAndHidden
    {
      get
      {
        return this.deprecatedAndHiddenField;
      }
      set
      {
        this.deprecatedAndHiddenField = value;
        this.RaisePropertyChanged("deprecatedAndHidden");
      }
    }

    [XmlElement(Order = 14)]
    public bool feedEnabled
    {
      get
      {
        return this.feedEnabledField;
      }
      set
      {
        this.feedEnabledField = value;
        this.RaisePropertyChanged("feedEnabled");
      }
    }

    [XmlElement("fields", IsNullable = true, Order = 15)]
    public Field[] fields
    {
      get
      {
        return this.fieldsField;
      }
      set
      {
        this.fieldsField = value;
        this.RaisePropertyChanged("fields");
      }
    }

    [XmlElement(Order = 16)]
    public bool hasSubtypes
    {
      get
      {
        return this.hasSubtypesField;
      }
      set
      {
        this.hasSubtypesField = value;
        this.RaisePropertyChanged("hasSubtypes");
      }
    }

    [XmlElement(Order = 17)]
    public bool idEnabled
    {
      get
      {
        return this.idEnabledField;
      }
      set
      {
        this.idEnabledField = value;
        this.RaisePropertyChanged("idEnabled");
      }
    }

    [XmlElement(IsNullable = true, Order = 18)]
    public string implementedBy
    {
      get
      {
        return this.implementedByField;
      }
      set
      {
        this.implementedByField = value;
        this.RaisePropertyChanged("implementedBy");
      }
    }

    [XmlElement(IsNullable = true, Order = 19)]
    public string implementsInterfaces
    {
      get
      {
        return this.implementsInterfacesField;
      }
      set
      {
        this.implementsInterfacesField = value;
        this.RaisePropertyChanged("implementsInterfaces");
      }
    }

    [XmlElement(Order = 20)]
    public bool isInterface
    {
      get
      {
        return this.isInterfaceField;
      }
      set
      {
        this.isInterfaceField = value;
        this.RaisePropertyChanged("isInterface");
      }
    }

    [XmlElement(Order = 21)]
    public bool isSubtype
    {
      get
      {
        return this.isSubtypeField;
      }
      set
      {
        this.isSubtypeField = value;
        this.RaisePropertyChanged("isSubtype");
      }
    }

    [XmlElement(IsNullable = true, Order = 22)]
    public string keyPrefix
    {
      get
      {
        return this.keyPrefixField;
      }
      set
      {
        this.keyPrefixField = value;
        this.RaisePropertyChanged("keyPrefix");
      }
    }

    [XmlElement(Order = 23)]
    public string label
    {
      get
      {
        return this.labelField;
      }
      set
      {
        this.labelField = value;
        this.RaisePropertyChanged("label");
      }
    }

    [XmlElement(Order = 24)]
    public string labelPlural
    {
      get
      {
        return this.labelPluralField;
      }
      set
      {
        this.labelPluralField = value;
        this.RaisePropertyChanged("labelPlural");
      }
    }

    [XmlElement(Order = 25)]
    public bool layoutable
    {
      get
      {
        return this.layoutableField;
      }
      set
      {
        this.layoutableField = value;
        this.RaisePropertyChanged("layoutable");
      }
    }

    [XmlElement(Order = 26)]
    public bool mergeable
    {
      get
      {
        return this.mergeableField;
      }
      set
      {
        this.mergeableField = value;
        this.RaisePropertyChanged("mergeable");
      }
    }

    [XmlElement(Order = 27)]
    public bool mruEnabled
    {
      get
      {
        return this.mruEnabledField;
      }
      set
      {
        this.mruEnabledField = value;
        this.RaisePropertyChanged("mruEnabled");
      }
    }

    [XmlElement(Order = 28)]
    public string name
    {
      get
      {
        return this.nameField;
      }
      set
      {
        this.nameField = value;
        this.RaisePropertyChanged("name");
      }
    }

    [XmlElement("namedLayoutInfos", Order = 29)]
    public NamedLayoutInfo[] namedLayoutInfos
    {
      get
      {
        return this.namedLayoutInfosField;
      }
      set
      {
        this.namedLayoutInfosField = value;
        this.RaisePropertyChanged("namedLayoutInfos");
      }
    }

    [XmlElement(IsNullable = true, Order = 30)]
    public string networkScopeFieldName
    {
      get
      {
        return this.networkScopeFieldNameField;
      }
      set
      {
        this.networkScopeFieldNameField = value;
        this.RaisePropertyChanged("networkScopeFieldName");
      }
    }

    [XmlElement(Order = 31)]
    public bool queryable
    {
      get
      {
        return this.queryableField;
      }
      set
      {
        this.queryableField = value;
        this.RaisePropertyChanged("queryable");
      }
    }

    [XmlElement("recordTypeInfos", Order = 32)]
    public RecordTypeInfo[] recordTypeInfos
    {
      get
      {
        return this.recordTypeInfosField;
      }
      set
      {
        this.recordTypeInfosField = value;
        this.RaisePropertyChanged("recordTypeInfos");
      }
    }

    [XmlElement(Order = 33)]
    public bool replicateable
    {
      get
      {
        return this.replicateableField;
      }
      set
      {
        this.replicateableField = value;
        this.RaisePropertyChanged("replicateable");
      }
    }

    [XmlElement(Order = 34)]
    public bool retrieveable
    {
      get
      {
        return this.retrieveableField;
      }
      set
      {
        this.retrieveableField = value;
        this.RaisePropertyChanged("retrieveable");
      }
    }

    [XmlElement(Order = 35)]
    public bool searchLayoutable
    {
      get
      {
        return this.searchLayoutableField;
      }
      set
      {
        this.searchLayoutableField = value;
        this.RaisePropertyChanged("searchLayoutable");
      }
    }

    [XmlIgnore]
    public bool searchLayoutableSpecified
    {
      get
      {
        return this.searchLayoutableFieldSpecified;
      }
      set
      {
        this.searchLayoutableFieldSpecified = value;
        this.RaisePropertyChanged("searchLayoutableSpecified");
      }
    }

    [XmlElement(Order = 36)]
    public bool searchable
    {
      get
      {
        return this.searchableField;
      }
      set
      {
        this.searchableField = value;
        this.RaisePropertyChanged("searchable");
      }
    }

    [XmlElement("supportedScopes", IsNullable = true, Order = 37)]
    public ScopeInfo[] supportedScopes
    {
      get
      {
        return this.supportedScopesField;
      }
      set
      {
        this.supportedScopesField = value;
        this.RaisePropertyChanged("supportedScopes");
      }
    }

    [XmlElement(Order = 38)]
    public bool triggerable
    {
      get
      {
        return this.triggerableField;
      }
      set
      {
        this.triggerableField = value;
        this.RaisePropertyChanged("triggerable");
      }
    }

    [XmlIgnore]
    public bool triggerableSpecified
    {
      get
      {
        return this.triggerableFieldSpecified;
      }
      set
      {
        this.triggerableFieldSpecified = value;
        this.RaisePropertyChanged("triggerableSpecified");
      }
    }

    [XmlElement(Order = 39)]
    public bool undeletable
    {
      get
      {
        return this.undeletableField;
      }
      set
      {
        this.undeletableField = value;
        this.RaisePropertyChanged("undeletable");
      }
    }

    [XmlElement(Order = 40)]
    public bool updateable
    {
      get
      {
        return this.updateableField;
      }
      set
      {
        this.updateableField = value;
        this.RaisePropertyChanged("updateable");
      }
    }

    [XmlElement(IsNullable = true, Order = 41)]
    public string urlDetail
    {
      get
      {
        return this.urlDetailField;
      }
      set
      {
        this.urlDetailField = value;
        this.RaisePropertyChanged("urlDetail");
      }
    }

    [XmlElement(IsNullable = true, Order = 42)]
    public string urlEdit
    {
      get
      {
        return this.urlEditField;
      }
      set
      {
        this.urlEditField = value;
        this.RaisePropertyChanged("urlEdit");
      }
    }

    [XmlElement(IsNullable = true, Order = 43)]
    public string urlNew
    {
      get
      {
        return this.urlNewField;
      }
      set
      {
        this.urlNewField = value;
        this.RaisePropertyChanged("urlNew");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
