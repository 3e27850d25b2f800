using System;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The parameters of an OracleCommand, which no file holds; written from 097's callers
  /// (cmd.Parameters.Add(name, type).Value = ..., cmd.Parameters["name"].Value, by index and in a foreach):
  /// OracleParameters only, found by name without regard to case; a change tells the command that what it
  /// bound is stale.
  /// </summary>
  internal class OracleParameterCollection : DbParameterCollectionBase
  {
    private readonly OracleCommand command;

    internal OracleParameterCollection(OracleCommand command)
    {
      this.command = command;
    }

    public OracleParameter Add(string name, OracleDbType type)
    {
      OracleParameter parameter = new OracleParameter(name, type);
      Add(parameter);
      return parameter;
    }

    public OracleParameter AddWithValue(string name, object value)
    {
      OracleParameter parameter = new OracleParameter(name, value);
      Add(parameter);
      return parameter;
    }

    public new OracleParameter this[int index]
    {
      get { return (OracleParameter)GetParameter(index); }
      set { SetParameter(index, value); }
    }

    public new OracleParameter this[string name]
    {
      get { return (OracleParameter)GetParameter(name); }
      set { SetParameter(name, value); }
    }

    protected override Type GetParameterType()
    {
      return typeof(OracleParameter);
    }

    protected override DbCommand GetOwner()
    {
      return command;
    }

    protected override void ValidateParameterType(object value)
    {
      if (!(value is OracleParameter))
        throw new InvalidCastException("The collection takes only OracleParameter objects.");
    }

    protected override void NotifyOwnerChanged()
    {
      if (command != null)
        command.OnParametersChanged();
    }
  }
}
