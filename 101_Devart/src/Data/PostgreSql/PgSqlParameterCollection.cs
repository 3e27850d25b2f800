/*
 * A parameter list for PgSqlCommand that keeps each PgSqlParameter's owner link in step with
 * membership. Adding, inserting or replacing at an index points the parameter at this collection,
 * and removal by object, by index or through Clear sets the link back to null. The owner link lets
 * a parameter's direction change reach OwnerCommand, and OnParametersChanged releases that
 * command's resources whenever the list changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Text;
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;

namespace Devart.Data.PostgreSql
{
  [DefaultMemberAttribute("Item")]
  [ListBindable(false)]
  internal class PgSqlParameterCollection : CommonParameterCollection, IList, ICollection, IEnumerable
  {
    internal PgSqlCommand OwnerCommand;

    #region Constructor and Ctors

    internal PgSqlParameterCollection(PgSqlCommand command)
    {
      OwnerCommand = command;
    }

    public PgSqlParameter AddParameter(string parameterName, PgSqlType pgsqlType)
    {
      return AddParameter(new PgSqlParameter(parameterName, pgsqlType));
    }

    public PgSqlParameter AddParameter(string parameterName, PgSqlType pgsqlType, int size)
    {
      return AddParameter(new PgSqlParameter(parameterName, pgsqlType, size));
    }
    
    public PgSqlParameter AddParameter(string parameterName, PgSqlType pgsqlType, int size, string sourceColumn)
    {
      return AddParameter(new PgSqlParameter(parameterName, pgsqlType, size, sourceColumn));
    }
    
    public PgSqlParameter AddParameter(string parameterName, object value)
    {
      return AddParameter(new PgSqlParameter(parameterName, value));
    }

    /// <summary>
    /// Adds through the base list and then records ownership. The same parameter object is
    /// returned, so callers can keep configuring it.
    /// </summary>
    public PgSqlParameter AddParameter(PgSqlParameter parameter)
    {
      base.Add(parameter);
      parameter.SetOwner(this);
      return parameter;
    }

    #endregion

    #region IList Members

    public override int Add(object value)
    {
      int res = base.Add(value);
      ParameterAt(res).SetOwner(this);
      return res;
    }

    /// <summary>
    /// Assumes the base appended all values at the end in order, so the last values.Length items
    /// are the new ones. With 2 existing and 3 added, indices 4, 3 and 2 are marked.
    /// </summary>
    public override void AddRange(Array values)
    {
      base.AddRange(values);
      for (int i = Count - 1; i >= Count - values.Length; i--)
        ParameterAt(i).SetOwner(this);
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      base.SetParameter(index, value);
      ((PgSqlParameter)value).SetOwner(this);
    }
    
    /// <summary>
    /// Null and non-PgSqlParameter values both raise ArgumentException naming the expected
    /// PgSqlParameter type.
    /// </summary>
    protected override void ValidateParameter(object value)
    {
      if (value == null)
        throw new ArgumentException(string.Format(ExceptionMessages.GetString("ParameterNull"), typeof(PgSqlParameter).ToString()));
      if (!(value is PgSqlParameter))
        throw new ArgumentException(string.Format(ExceptionMessages.GetString("InvalidParameterType"), typeof(PgSqlParameter).ToString()));
    }
    
    public PgSqlParameter ParameterAt(int index)
    {
      return (PgSqlParameter)GetParameter(index);
    }

    public void SetParameterAt(int index, PgSqlParameter value)
    {
      SetParameter(index, value);
    }

    public PgSqlParameter ParameterByName(string parameterName)
    {
      return (PgSqlParameter)GetParameter(parameterName);
    }

    public void SetParameterByName(string parameterName, PgSqlParameter value)
    {
      SetParameter(parameterName, value);
    }

    public override void Insert(int index, object value)
    {
      base.Insert(index, value);
      ParameterAt(index).SetOwner(this);
    }

    public override void Remove(object value)
    {
      base.Remove(value);
      PgSqlParameter param = value as PgSqlParameter;
      
      if (param != null)
        param.SetOwner(null);
    }

    /// <summary>
    /// Ownership is cleared before removal, because afterwards the index would refer to a different
    /// parameter or to none.
    /// </summary>
    public override void RemoveAt(int index)
    {
      ParameterAt(index).SetOwner(null);
      base.RemoveAt(index);
    }

    public override void RemoveAt(string parameterName)
    {
      base.RemoveAt(parameterName);
    }

    /// <summary>
    /// Owners are cleared while the items are still reachable by index; base.Clear comes last.
    /// </summary>
    public override void Clear()
    {
      for (int i = 0; i < Count; i++)
        ParameterAt(i).SetOwner(null);
      base.Clear();
    }

    #endregion

    /// <summary>
    /// Same as AddParameter(name, value).
    /// </summary>
    public PgSqlParameter AddNamedParameter(string parameterName, object value)
    {
      return AddParameter(new PgSqlParameter(parameterName, value));
    }

    protected override Type ParameterType
    {
      get { return typeof(PgSqlParameter); }
    }
    protected override Devart.Common.CommandBase Owner
    {
      get { return OwnerCommand; }
    }
    protected override void OnParametersChanged()
    {
      if (OwnerCommand != null)
        OwnerCommand.ReleaseResources();
    }
  }
}
