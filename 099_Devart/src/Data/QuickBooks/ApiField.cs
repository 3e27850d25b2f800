/*
 * Carries the API mapping of one column on top of the base column definition: the API name, the
 * parent path a nested value sits under, and the flags for custom and array fields. The schema
 * builder fills these in, and IsComplexType reports whether the value is nested rather than
 * top-level.
 */
namespace Devart.Data.QuickBooks
{
  internal sealed class ApiField : ColumnDefinition
  {
    private string _ApiName;
    private string _ParentFieldName;
    private string _ChildFieldName;
    private string[] _ParentNodes;
    private bool _RequiredForUpdate;
    private string _ArrayObject;
    private bool _IsCustomField;
    private string m_CustomFieldId;

    internal string ApiName
    {
      get { return _ApiName; }
      set { _ApiName = value; }
    }

    internal string ParentFieldName
    {
      get { return _ParentFieldName; }
      set { _ParentFieldName = value; }
    }

    internal string ChildFieldName
    {
      get { return _ChildFieldName; }
      set { _ChildFieldName = value; }
    }

    internal string[] ParentNodes
    {
      get { return _ParentNodes; }
      set { _ParentNodes = value; }
    }

    /// <summary>
    /// True when a parent path was given as nodes, or when both the parent and child names are set.
    /// For example, a column with ParentNodes {"MetaData"} counts as complex even if both names are
    /// empty.
    /// </summary>
    internal bool IsComplexType
    {
      get 
      {
        return (ParentNodes != null && ParentNodes.Length > 0) || 
          (!string.IsNullOrEmpty(ParentFieldName) && !string.IsNullOrEmpty(ChildFieldName));
      }
    }
    internal bool RequiredForUpdate
    {
      get { return _RequiredForUpdate; }
      set { _RequiredForUpdate = value; }
    }
    public string ArrayObject
    {
      get { return _ArrayObject; }
      set { _ArrayObject = value; }
    }
    public bool IsCustomField
    {
      get { return _IsCustomField; }
      set { _IsCustomField = value; }
    }
    public string CustomFieldId
    {
      get { return m_CustomFieldId; }
      set { m_CustomFieldId = value; }
    }
  }
}
