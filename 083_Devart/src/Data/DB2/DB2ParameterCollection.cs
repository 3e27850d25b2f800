using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Represents a collection of parameters associated with a <see cref="Db2Command"/> and their respective mappings to columns in a <see cref="DataSet"/>. 
  /// </summary>
  [System.Reflection.DefaultMember("Item")]
  internal class DB2ParameterCollection : DbParameterCollectionBase
  {

		/// <summary>
		/// Owning command; it may be null, and NotifyOwnerChanged checks for that.
		/// </summary>
		private Db2Command Command = null;
		/// <summary>
		/// Set while the collection writes its own items; SetItemUnlessSuppressed checks it and
		/// then resets it.
		/// </summary>
		private bool InternalOperation = false;

    #region Constructors

		internal DB2ParameterCollection(Db2Command db2Command)
		{
			Command = db2Command;
		}

    #endregion

    #region Add

		/// <summary>
		/// Adds a <see cref="DB2Parameter2"/> to the <see cref="DB2ParameterCollection"/> value.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to map.</param>
		/// <param name="type">One of the <see cref="DB2Type"/> values.</param>
		/// <returns>The newly added <see cref="DB2Parameter2"/> object.</returns>
		public DB2Parameter2 AddWithType(string parameterName, DB2Type type)
		{
			return AddParameter(new DB2Parameter2(parameterName, type));
		}

		/// <summary>
		/// Adds a <see cref="DB2Parameter2"/> to the <see cref="DB2ParameterCollection"/> value.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to map.</param>
		/// <param name="type">One of the <see cref="DB2Type"/> values.</param>
		/// <param name="size">The length of the parameter.</param>
		/// <returns>The newly added <see cref="DB2Parameter2"/> object.</returns>
		public DB2Parameter2 AddWithSize(string parameterName, DB2Type type, int size)
		{
			return AddParameter(new DB2Parameter2(parameterName, type, size));
		}

		/// <summary>
		/// Adds a <see cref="DB2Parameter2"/> to the <see cref="DB2ParameterCollection"/> value.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to map.</param>
		/// <param name="type">One of the <see cref="DB2Type"/> values.</param>
		/// <param name="size">The length of the parameter.</param>
		/// <param name="sourceColumn">The name of the source column if used in a <see cref="DataSet"/>.</param>
		/// <returns>The newly added <see cref="DB2Parameter2"/> object.</returns>
		public DB2Parameter2 AddWithSourceColumn(string parameterName, DB2Type type, int size, string sourceColumn)
		{
			return AddParameter(new DB2Parameter2(parameterName, type, size, sourceColumn));
		}

		/// <summary>
		/// Adds a <see cref="DB2Parameter2"/> to the <see cref="DB2ParameterCollection"/> value.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to map.</param>
		/// <param name="value">An <see cref="object"/> that is the value to be added.</param>
		/// <returns>The newly added <see cref="DB2Parameter2"/> object.</returns>
		public DB2Parameter2 AddWithValue(string parameterName, object value)
		{
			return AddParameter(new DB2Parameter2(parameterName, value));
		}

		/// <summary>
		/// Adds the specified <see cref="DB2Parameter2"/> object to the <see cref="DB2ParameterCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="DB2Parameter2"/> to add to the collection.</param>
		/// <returns>The added <see cref="DB2Parameter2"/> object.</returns>
		public DB2Parameter2 AddParameter(DB2Parameter2 value)
		{
			// Ownership is set after the base add, so a parameter rejected by validation is never
			// marked as owned.
			base.Add(value);
			value.SetOwningCollection(this);
			return value;
		}

		/// <summary>
		/// Adds a value to the end of the <see cref="DB2ParameterCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="DB2Parameter2"/> to be added.</param>
		/// <returns>The index of the new DB2Parameter2 object.</returns>
		public override int Add(object value)
		{
			int retval = base.Add(value);
			GetParameterByIndex(retval).SetOwningCollection(this);
			return retval;
		}

		/// <summary>
		/// Copies an array of items to the end of the collection.
		/// </summary>
    /// <param name="values">An array of <see cref="DB2Parameter2"/> objects to add.</param>
    public override void AddRange(Array values)
		{
			base.AddRange(values);
			// Walks back over the last values.Length entries, the ones just appended. For example,
			// with Count 5 after adding 2, indexes 4 and 3 are visited.
			for (int i = Count - 1; i >= Count - values.Length; i--)
			{
				GetParameterByIndex(i).SetOwningCollection(this);
			}
		}

		/// <summary>
		/// Adds a <see cref="DB2Parameter2"/> to the <see cref="DB2ParameterCollection"/> value.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to map.</param>
		/// <param name="value">An <see cref="object"/> that is the value to be added.</param>
		/// <returns>The newly added <see cref="DB2Parameter2"/> object.</returns>
		public DB2Parameter2 AddNamedValue(string parameterName, object value)
		{
			return AddParameter(new DB2Parameter2(parameterName, value));
		}

    internal void SetNamedParameter(DB2Parameter2 value)
    {
      try
			{
        InternalOperation = true;

        // The flag makes SetItemUnlessSuppressed skip the base item set during this assignment.
        base[value.ParameterName] = value;
        value.SetOwningCollection(this);
      }
      finally 
			{
				// Reset in finally so an exception cannot leave later item sets suppressed.
				InternalOperation = false;
			}
    }

    internal void SetParameterAt(int index, DB2Parameter2 value)
    {
      try
			{
        InternalOperation = true;

        base[index] = value;
        value.SetOwningCollection(this);
      }
      finally 
			{
				InternalOperation = false;
			}
    }
    #endregion
    #region DbParameterCollection Members

		protected override Type GetParameterType()
		{
			return typeof(DB2Parameter2);
		}

		protected override DbCommand GetOwner()
		{
			return Command;
		}

    protected override void SetParameter(int index, DbParameter value)
    {
      base.SetParameter(index, value);
			((DB2Parameter2)value).SetOwningCollection(this);
    }
    
    protected override void ValidateParameterType(object value)
    {
      // Null and foreign parameter types are rejected with separate messages.
      if (value == null)
        throw new ArgumentException(string.Format(ResourceMessages.GetString("ParameterNull"), typeof(DB2Parameter2).ToString()));
      if (value is DB2Parameter2 == false)
        throw new ArgumentException(string.Format(ResourceMessages.GetString("InvalidParameterType"), typeof(DB2Parameter2).ToString()));
    }

    /// <summary>
    /// Retrieves the parameter at a particular index.
    /// </summary>
		/// <param name="index">The index of the parameter in the collection.</param>
		/// <returns>The <see cref="DB2Parameter2"/> object in the indexed position.</returns>
    [DebuggerStepThrough]
    public DB2Parameter2 GetParameterByIndex(int index)
    {
      return (DB2Parameter2)GetParameter(index);
    }

    [DebuggerStepThrough]
    public void SetParameterByIndex(int index, DB2Parameter2 value)
    {
      SetParameter(index, value);
    }

    /// <summary>
    /// Searches the collection for a <see cref="DB2Parameter2"/> object that matches the specified name.
    /// </summary>
    /// <param name="parameterName">The name of the parameter to map.</param>
    /// <returns>The matching <see cref="DB2Parameter2"/> object.</returns>
    [DebuggerStepThrough]
    public DB2Parameter2 GetParameterByName(string parameterName)
    {
      return (DB2Parameter2)GetParameter(parameterName);
    }

    [DebuggerStepThrough]
    public void SetParameterByName(string parameterName, DB2Parameter2 value)
    {
      SetParameter(parameterName, value);
    }

    /// <summary>
    /// Inserts the specified value into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which value should be inserted.</param>
    /// <param name="value">The <see cref="Object"/> to be inserted.</param>
    public override void Insert(int index, object value)
    {
      base.Insert(index, value);
      // The newly inserted item is read back at the index it was inserted at.
      GetParameterByIndex(index).SetOwningCollection(this);
    }

    /// <summary>
    /// Removes the specified value from the collection.
    /// </summary>
    /// <param name="value">The <see cref="Object"/> to be removed.</param>
    public override void Remove(object value)
    {
      // Ownership is cleared only after a successful base remove; non-DB2 values are skipped.
      base.Remove(value);
			DB2Parameter2 sparam = value as DB2Parameter2;
			if (sparam != null)
				sparam.SetOwningCollection(null);
		}

    /// <summary>
    /// Removes the specified value from the collection.
    /// </summary>
    /// <param name="index">The zero-based index of the <see cref="Object"/> to remove.</param>
    public override void RemoveAt(int index)
    {
			// Ownership is cleared before the remove, while the index still points at this
			// parameter. An invalid index throws here.
			GetParameterByIndex(index).SetOwningCollection(null);
      base.RemoveAt(index);
    }

    /// <summary>
    /// Removes the specified <see cref="Object"/> from the collection using a <see cref="String"/> value to determine the index.
    /// </summary>
    /// <param name="parameterName">The name of the <see cref="Object"/> to remove from the collection.</param>
    public override void RemoveAt(string parameterName)
    {
      // A name that is not present is passed on as its index lookup result; nothing is checked
      // first.
      RemoveAt(IndexOfParameter(parameterName));
    }

    /// <summary>
    /// Removes all the members of the collection.
    /// </summary>
    public override void Clear()
    {
			// Every parameter is detached before the list is emptied, so none keeps a link to this
			// collection.
			for (int i = 0; i < Count; i++)
			{
				GetParameterByIndex(i).SetOwningCollection(null);
			}
			base.Clear();
    }

    protected override void NotifyOwnerChanged()
    {
      // Any parameter change releases the command's cached state, so the command rebuilds it.
      if (Command != null)
		    Command.ReleaseCommandState();
    }

    protected override void SetItemUnlessSuppressed(int index, object value)
    {
      try
			{
        // Suppressed writes are dropped, and the flag is cleared in every case.
        if (!InternalOperation)
          base.SetItemUnlessSuppressed(index, value);
      }
      finally 
			{
				InternalOperation = false;
			}
    }
		#endregion
  }
}
