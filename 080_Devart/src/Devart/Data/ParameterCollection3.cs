/*
 * Provides a parameter collection typed to one parameter class T. The Add helpers build a new T
 * from a name, type, size, source column or value and append it. The indexers cast results from
 * the untyped base lookups, and CheckParameterType rejects null or foreign parameter objects. The
 * owning command is fixed at construction and exposed through Command.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Devart.Common;

namespace Devart.Data
{
  abstract class ParameterCollection3<T> : Devart.Common.DBParameterCollection where T : DbParameterBase, new()
  {
    /// <summary>
    /// Set only by the constructor and only returned through the Command override.
    /// </summary>
    private Devart.Common.Command command;

    protected ParameterCollection3(Devart.Common.Command command)
    {
      this.command = command;
    }

    #region New Parameter Methods

    /// <include file='docs/ParameterCollection.xml' path='docs/ParameterCollection/Method[@name="Add"]/overload[@name="Name_DBType"]/*'/>
    public T AddParameter(string sParameterName, DbType type)
    {
      // Each Add helper sets only the given members on a fresh T, so everything else keeps T's
      // constructor defaults, and returns that same instance after adding it.
      T param = new T();
      param.ParameterName = sParameterName;
      param.DbType = type;

      Add(param);
      return param;
    }

    /// <include file='docs/BigcommerceParameterCollection.xml' path='docs/Add/*[@name="OverloadName_DbType_Size"]'/>
    public T AddParameter(string sParameterName, DbType type, int nSize)
    {
      T param = new T();
      param.ParameterName = sParameterName;
      param.DbType = type;
      param.Size = Convert.ToInt32(nSize);

      Add(param);
      return param;
    }

    /// <include file='docs/BigcommerceParameterCollection.xml' path='docs/Add/*[@name="OverloadName_DbType_Size_SourceColumn"]'/>
    public T AddParameter(string sParameterName, DbType type, int nSize, string sSourceColumn)
    {
      T param = new T();
      param.ParameterName = sParameterName;
      param.DbType = type;
      param.Size = Convert.ToInt32(nSize);
      param.SourceColumn = sSourceColumn;

      Add(param);
      return param;
    }

    /// <include file='docs/ParameterCollection.xml' path='docs/ParameterCollection/Method[@name="Add"]/overload[@name="Name_Value"]/*'/>
    public T AddParameterWithValue(string sParameterName, Object value)
    {
      T param = new T();
      param.ParameterName = sParameterName;
      param.Value = value;

      Add(param);
      return param;
    }

    /// <include file='docs/ParameterCollection.xml' path='docs/ParameterCollection/Method[@name="AddWithValue"]/overload[@name="Name_Value"]/*'/>
    public T AddNamedValue(string sParameterName, Object value)
    {
      return AddParameterWithValue(sParameterName, value);
    }
    #endregion

    /// <include file='docs/ParameterCollection.xml' path='docs/ParameterCollection/Method[@name="Add_Value"]/*'/>
    public T AppendParameter(T value)
    {
      // The cast to object selects the base Add(object) overload.
      Add((object)value);
      return value;
    }

    /// <include file='docs/ParameterCollection.xml' path='docs/ParameterCollection/Method[@name="GetParameter"]/overload[@name="int"]/*'/>
    new public T this[int index]
    {
      get
      {
        // The cast throws InvalidCastException if the stored item is not a T.
        return (T)GetParameter(index);
      }
      set
      {
        SetParameter(index, value);
      }
    }

    /// <include file='docs/ParameterCollection.xml' path='docs/ParameterCollection/Method[@name="GetParameter"]/overload[@name="string"]/*'/>
    new public T this[string parameterName]
    {
      get
      {
        return (T)GetParameter(parameterName);
      }
      set
      {
        SetParameter(parameterName, value);
      }
    }

    /// <summary>
    /// Reports T as the element type the base collection works with.
    /// </summary>
    override protected Type ParameterType
    {
      get
      {
        return typeof(T);
      }
    }

    override protected void CheckParameterType(object value)
    {
      // Null is rejected first with the ParameterNull message, then any object that is not a T
      // with InvalidParameterType; both messages are formatted with T's full name.
      if (value == null)
        throw new ArgumentException(string.Format(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("ParameterNull"), typeof(T).ToString()));
      if (!(value is T))
        throw new ArgumentException(string.Format(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("InvalidParameterType"), typeof(T).ToString()));
    }

    override protected Devart.Common.DBCommand Command
    {
      get
      {
        return command;
      }
    }
  }
}
