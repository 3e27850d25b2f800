/*
 * Mutable value type describing how one attribute appears in the editor. It carries the display
 * name, its own key and main key, several enabled flags, whether it is optional, and a shared
 * group name. Because it is a struct, a setter called on a copy, such as one returned from a
 * property or a list indexer, does not change the stored value. The copy must be written back.
 */
namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public struct GeneralAttributeProperties
  {
    private string attributeName;
    private string attributeKey;
    private string mainAttributeKey;
    private bool isAttributeEnabled;
    private bool isEnabled;
    private bool isInputEnabled;
    private bool isOptional;
    /// <summary>
    /// Defaults to "defaultAttributesGroup" when the constructor is not given a group.
    /// </summary>
    private string sharedGroupName;

    /// <summary>
    /// Note the order: mainAttributeKey comes before attributeKey, the reverse of the property
    /// order. isAttributeEnabled defaults to true.
    /// </summary>
    public GeneralAttributeProperties(string attributeName, string mainAttributeKey, string attributeKey, bool isEnabled, bool isInputEnabled, bool isOptional, bool isAttributeEnabled = true, string sharedGroupName = "defaultAttributesGroup")
    {
      this.attributeName = attributeName;
      this.mainAttributeKey = mainAttributeKey;
      this.attributeKey = attributeKey;
      this.isAttributeEnabled = isAttributeEnabled;
      this.isEnabled = isEnabled;
      this.isInputEnabled = isInputEnabled;
      this.isOptional = isOptional;
      this.sharedGroupName = sharedGroupName;
    }

    public string AttributeName
    {
      get
      {
        return this.attributeName;
      }
      set
      {
        this.attributeName = value;
      }
    }

    public string AttributeKey
    {
      get
      {
        return this.attributeKey;
      }
      set
      {
        this.attributeKey = value;
      }
    }

    public string MainAttributeKey
    {
      get
      {
        return this.mainAttributeKey;
      }
      set
      {
        this.mainAttributeKey = value;
      }
    }

    public bool IsAttributeEnabled
    {
      get
      {
        return this.isAttributeEnabled;
      }
      set
      {
        this.isAttributeEnabled = value;
      }
    }

    public bool IsEnabled
    {
      get
      {
        return this.isEnabled;
      }
      set
      {
        this.isEnabled = value;
      }
    }

    public bool IsInputEnabled
    {
      get
      {
        return this.isInputEnabled;
      }
      set
      {
        this.isInputEnabled = value;
      }
    }

    public bool IsOptional
    {
      get
      {
        return this.isOptional;
      }
      set
      {
        this.isOptional = value;
      }
    }

    public string SharedGroupName
    {
      get
      {
        return this.sharedGroupName;
      }
      set
      {
        this.sharedGroupName = value;
      }
    }
  }
}
