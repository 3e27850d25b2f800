using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

using Devart.Common;

namespace Devart.Data
{
  /// <summary>
  /// Represents a collection of parameters relevant to a DbCommand as well as the mapping to columns and source columns.
  /// </summary>
  [DefaultMember("Item")]
  abstract class ParameterCollection<T> : Devart.Common.ai where T : DataParameter, new()
  {
    /// <summary>
    /// The owning command, fixed at construction and never reassigned here.
    /// </summary>
    private r obj;

    protected ParameterCollection(r container)
		{
      obj = container;
		}

    /// <summary>
    /// Gets the DbParameter object with the specified zero-based index.
    /// </summary>
    /// <param name="index">The zero-based index of the DbParameter object.</param>
    /// <returns>The DbParameter object with the specified zero-based index.</returns>
    public T GetParameterAt(int index)
    {
      // Throws InvalidCastException if the stored item is not a T, though ValidateParameter keeps
      // non-T items out on the paths it guards.
      return (T)GetParameter(index);
    }

    public void SetParameterAt(int index, T value)
    {
      this.SetParameter(index, value);
    }

    /// <summary>
    /// The cast is on the base lookup result, so behaviour for an unknown name is whatever
    /// GetParameter does.
    /// </summary>
    public T GetParameterByName(string parameterName)
    {
      return (T)GetParameter(parameterName);
    }

    public void SetParameterByName(string parameterName, T value)
    {
      this.SetParameter(parameterName, value);
    }

    /// <summary>
    /// Gets the type of the parameter this collection contains.
    /// </summary>
    /// <returns>Returns the type of the parameter this collection contains.</returns>
    protected override Type GetParameterType()
    {
      // Feeds the base collection's type checks, so only T instances are meant to be stored.
      return typeof(T);
    }

    /// <summary>
    /// Gets the command this collection belongs to.
    /// </summary>
    /// <returns>The command this collection belongs to.</returns>
    protected override r GetParentCommand()
    {
      return obj;
    }

    /// <summary>
    /// Adds the specified parameter to this  collection.
    /// </summary>
    /// <param name="parameterName">Parameter Name</param>
    /// <param name="type">Parameter Type</param> 
    /// <returns>A new T object</returns>
    public T AddParameter(string parameterName, DbType type)
    {
      // Requires the new() constraint on T; each overload builds a fresh parameter and adds it
      // before returning it.
      T par = new T();
      par.ParameterName = parameterName;
      par.DbType = type;

      // Add goes through the base collection, so ValidateParameter runs and rejects a null or
      // non-T value.
      this.Add(par);
      return par;
    }

    /// <summary>
    /// Adds the specified parameter to this  collection.
    /// </summary>
    /// <param name="parameterName">Parameter Name</param>
    /// <param name="type">Parameter Type</param>  
    /// <param name="size">Parameter Size</param> 
    /// <returns>A new T object</returns>
    public T AddParameter(string parameterName, DbType type, int size)
    {
      T par = new T();
      par.ParameterName = parameterName;
      par.DbType = type;
      // Size is set after DbType so the size given here is the one kept.
      par.Size = size;

      this.Add(par);
      return par;
    }

    /// <summary>
    /// Adds the specified parameter to this  collection.
    /// </summary>
    /// <param name="parameterName">Parameter Name</param>
    /// <param name="type">Parameter Type</param>  
    /// <param name="size">Parameter Size</param>
    /// <param name="sourceColumn">Source Column</param>
    /// <returns>A new T object</returns>
    public T AddParameter(string parameterName, DbType type, int size, string sourceColumn)
    {
      T par = new T();
      par.ParameterName = parameterName;
      par.DbType = type;
      par.Size = size;
      par.SourceColumn = sourceColumn;

      this.Add(par);
      return par;
    }

    /// <summary>
    /// Adds the specified parameter to this collection.
    /// </summary>
    /// <param name="parameterName">Parameter Name</param>
    /// <param name="value">Parameter Value</param>
    /// <returns>A new T object</returns>
    public T AddParameter(string parameterName, object value)
    {
      // DbType is left unset, so a BigQueryParameter infers its type from this value when asked.
      T par = new T();
      par.ParameterName = parameterName;
      par.Value = value;

      this.Add(par);
      return par;
    }

    /// <summary>
    /// Adds the specified parameter to this collection.
    /// </summary>
    /// <param name="parameterName">Parameter Name</param>
    /// <param name="value">Parameter Value</param>
    /// <returns>A new T object</returns>
    public T AddWithValue(string parameterName, object value)
    {
      // Same as AddParameter(name, value); kept as the familiar ADO.NET-style name.
      return AddParameter(parameterName, value);
    }

    /// <summary>
    /// Adds the specified parameter to this  collection.
    /// </summary>
    /// <param name="parameter">Parameter</param>
    /// <returns>The added T object</returns>
    public T AddParameter(T parameter)
    {
      // The caller's own instance is stored and returned, not a copy.
      base.Add(parameter);
      return parameter;
    }

		#region inherited methods
    protected override void ValidateParameter (object Value)
    {
      // Null is checked first, so a null item reports ParameterNull rather than
      // InvalidParameterType.
      if (Value == null)
        throw new ArgumentException(String.Format(Devart.Common.Devart.Data.SqlShim1285591.g.a("ParameterNull"), typeof(T).ToString()));
      else if (!(Value is T))
        throw new ArgumentException(String.Format(Devart.Common.Devart.Data.SqlShim1285591.g.a("InvalidParameterType"), typeof(T).ToString()));
    }
		#endregion
  }

}
