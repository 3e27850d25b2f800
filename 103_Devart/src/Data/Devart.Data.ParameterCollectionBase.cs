using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1535678;
using Devart.Data.Salesforce;

namespace Devart.Data
{
	/// <summary>
	/// Lets this[...] work as the default member for reflection and late-bound callers.
	/// </summary>
	[DefaultMember("Item")]
	internal abstract class ParameterCollectionBase<T> : Aggregate where T : ProviderParameter, new()
	{
    #region Fields

    private DbCommandBase _command;
    #endregion

    #region Constructors
    protected ParameterCollectionBase(DbCommandBase command)
			: base()
		{
			_command = command;
    }
		#endregion

		#region Public interface

		/// <summary>
		///  Gets a specified parameter object from the collection matching the specified index.
		/// </summary>
		/// <value>A Parameter with the specified index.</value>
		public T this[int index]
		{
			get { return (T)GetParameter(index); }
			set { SetParameter(index, value); }
		}

		/// <summary>
		///  Gets a specified parameter object from the collection matching the specified name.
		/// </summary>
		/// <value>A Parameter with the specified name.</value>
		public T this[string parameterName]
		{
			get { return (T)GetParameter(parameterName); }
			set { SetParameter(parameterName, value); }
		}
		#endregion

		#region Internal and Protected interface

		/// <summary>
		/// Gets the type of the DbParameter object.
		/// </summary>
		/// <returns>This property returns the parameter object type</returns>
		protected override Type GetItemType()
		{
			return(typeof(T));
		}

		/// <summary>
		/// Obtains the associated Command for the ParameterCollection.
		/// </summary>
		/// <value>The associated Command for the ParameterCollection.</value>
		protected override DbCommandBase GetChainedObject()
		{
			return _command;
		}

    /// <summary>
    /// DbType is set through the parameter's own setter, so for SalesforceParameter it is converted
    /// to a SalesforceType.
    /// </summary>
    public T AddParameter(string name, DbType type)
    {
      T parameter = new T();
      parameter.ParameterName = name;
      parameter.DbType = type;
      Add((object)parameter);
      return parameter;
    }

    public T AddParameter(string name, DbType type, int size)
    {
      T parameter = new T();
      parameter.ParameterName = name;
      parameter.DbType = type;
      parameter.Size = size;
      Add((object)parameter);
      return parameter;
    }

    public T AddParameter(string name, DbType type, int size, string sourcecolumn)
    {
      T parameter = new T();
      parameter.ParameterName = name;
      parameter.DbType = type;
      parameter.Size = size;
      parameter.SourceColumn = sourcecolumn;
      Add((object)parameter);
      return parameter;
    }

		public T AddParameterWithValue(string name, object value)
		{
			T parameter = new T();
			parameter.ParameterName = name;
			parameter.Value = value;
			Add((object)parameter);
			return parameter;
		}

    public T AddNamedValue(string name, object value)
    {
      return AddParameterWithValue(name, value);
    }

    /// <summary>
    /// Add runs Validate, so a null or wrongly typed parameter is rejected there.
    /// </summary>
    public T AddParameter(T parameter)
		{
			Add((object)parameter);
			return parameter;
		}

		/// <summary>
		/// Called on every insert; keeps the collection holding only non-null instances of T.
		/// </summary>
		protected override void Validate(object item)
		{
			if (item == null)
				throw new ArgumentException(string.Format(ErrorMessages.GetString("ParameterNull"), typeof(T).ToString()));

      if ( !(item is T) )
        throw new ArgumentException(string.Format(ErrorMessages.GetString("InvalidParameterType"), typeof(T).ToString()));
		}
		#endregion
	}
}
