/*
 * Orders single values and whole rows for data comparison, and provides overridable hooks for
 * matching object names and setting up table editors. Row comparison walks the arrays column by
 * column and returns the first non-zero result of the value comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Devart.Common;
using Devart.Data.Schema;
using Devart.SytaTor.Utils;
using Devart.Shell.Utils;

namespace Devart.SytaTor {
  
  public class ComparerHelper : IComparer<object[]> {

    #region IComparer<object[]> Members

    /// <summary>
    /// The loop runs over x's length, so y must have at least as many elements; rows whose columns
    /// are all equal give 0.
    /// </summary>
    public int Compare(object[] x, object[] y) {
      int result = 0;
      for (int i = 0; i < x.Length; i++) {
        result = Compare(x[i], y[i], false);
        if (result != 0)
          return result;
      }
      return result;
    }

    #endregion

    #region IComparer Members

    public virtual int Compare(object value1, object value2, bool ignoreStringCase) {
      // Nulls sort before everything, and DBNull sorts before any other value; for example,
      // Compare(null, DBNull.Value) is -1 because the null checks run first.
      if (value1 == null && value2 == null)
        return 0;
      if (value1 == null && value2 != null)
        return -1;
      if (value1 != null && value2 == null)
        return 1;

      Type type1 = value1.GetType();
      Type type2 = value2.GetType();

      if (type1 == typeof(DBNull) && type2 != typeof(DBNull))
        return -1;

      if (type1 != typeof(DBNull) && type2 == typeof(DBNull))
        return 1;

      if (type1 == typeof(DBNull) && type2 == typeof(DBNull))
        return 0;

      // Strings are compared in the invariant culture, ignoring case only when asked; the object[]
      // overload always passes false.
      if (type1 == typeof(string))
        return string.Compare((string)value1, (string)value2, ignoreStringCase
          ? StringComparison.InvariantCultureIgnoreCase
          : StringComparison.InvariantCulture);

      System.IComparable comparableValue1 = value1 as System.IComparable;

      if (comparableValue1 != null)
        return comparableValue1.CompareTo((System.IComparable)value2);
      
      // Byte arrays are not IComparable, so they reach this step and are compared as hex text; any
      // other type that is not comparable counts as equal.
      if (type1 == typeof(byte[]))
        return string.Compare(MiscUtils.ToHex((byte[])value1), MiscUtils.ToHex((byte[])value2), StringComparison.OrdinalIgnoreCase);

      return 0;
    }

    #endregion

    public virtual bool IsEqualNames(IDbObject ob1, IDbObject ob2, IServerInformation serverInformation) {
      // Names are matched through nameConverter using IrregularIdentifiersIgnoreCase; the
      // serverInformation argument is not used in this version.
      return nameConverter.IsEqual(ob1.Name, ob2.Name, ValidateOptions.IrregularIdentifiersIgnoreCase);
    }

    public virtual void CreateCustomEditors(DataTable table) {
    }

    protected ISchemaObjectNameConverter nameConverter;
  }
}
