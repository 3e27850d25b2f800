/*
 * A column list for the Salesforce loader whose indexers and helper methods work with
 * ColumnMapping rather than the base column type. Each Add helper builds a mapping and returns the
 * index that the base Add reports; text and external-id helpers default the type to
 * SalesforceType.String.
 */
using Devart.Common;
using System;
using System.ComponentModel;
namespace Devart.Data.Salesforce
{
  [ListBindable(false)]
  internal class ColumnMappingCollection : ColumnCollectionBase
  {
    /// <summary>
    /// The cast fails if the base collection holds a column that is not a ColumnMapping.
    /// </summary>
    public new ColumnMapping this[int index]
    {
      get
      {
        return (ColumnMapping) base[index];
      }
      set
      {
        base[index] = (ColumnBase) value;
      }
    }

    public new ColumnMapping this[string name]
    {
      get
      {
        return (ColumnMapping) base[name];
      }
      set
      {
        base[name] = (ColumnBase) value;
      }
    }

    public int AddColumn(string name, SalesforceType type)
    {
      ColumnMapping column = new ColumnMapping(name, type);
      return this.Add((ColumnBase) column);
    }

    public int AddColumn(string name, SalesforceType type, bool externalId)
    {
      ColumnMapping column = new ColumnMapping(name, type, externalId);
      return this.Add((ColumnBase) column);
    }

    public int AddTextColumn(string name)
    {
      ColumnMapping column = new ColumnMapping(name, SalesforceType.String);
      return this.Add((ColumnBase) column);
    }

    /// <summary>
    /// This overload maps to a String column, the same as AddTextColumn but with the external-id
    /// mark.
    /// </summary>
    public int AddColumn(string name, bool externalId)
    {
      ColumnMapping column = new ColumnMapping(name, SalesforceType.String, externalId);
      return this.Add((ColumnBase) column);
    }

    /// <summary>
    /// Builds a lookup mapping; PrepareInsert later checks it against the named object and field.
    /// </summary>
    public int AddColumn(string name, string lookupObject, string lookupField)
    {
      ColumnMapping column = new ColumnMapping(name, lookupObject, lookupField);
      return this.Add((ColumnBase) column);
    }
  }
}
