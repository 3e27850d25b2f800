/*
 * Binds one user function or collation to a connection and exposes callback delegates that forward
 * each call to it. The constructor creates every delegate up front and keeps it in a field, so
 * none is garbage collected while this object is alive. Each callback checks the target's runtime
 * type. Row calls reach a ScalarFunction, step and final calls reach a SQLiteFunctionBase, and the
 * two compare callbacks reach a CollationFunction for UTF-8 or UTF-16 text. A call the target's
 * type cannot handle is ignored, except for comparisons, which throw InvalidOperationException.
 */
using System;
using System.Runtime.ConstrainedExecution;

using Devart.Data.SQLite;

namespace Devart.Data.SQLite
{
  internal class SQLiteCallbackContext
  {
    private SQLiteConnection db;
    private SqliteFunction func;
    private NativeCollationCallback rowCallback;
    private NativeCollationCallback stepCallback;
    private NativeFreeCallback finalCallback;
    private NativeCompareCallback valueCallback;
    private NativeCompareCallback aggregateCallback;
    private bool isDeterministic = false;

    public SQLiteCallbackContext(SQLiteConnection connection, SqliteFunction function, bool isDeterministic = false)
    {
      this.db = connection;
      this.func = function;
      this.isDeterministic = isDeterministic;
      this.rowCallback = new NativeCollationCallback(this.ExecScalarFunc);
      this.stepCallback = new NativeCollationCallback(this.StepFunc);
      this.finalCallback = new NativeFreeCallback(this.FinalFunc);
      // ValueCallback forwards UTF-8 comparisons and AggregateCallback forwards UTF-16
      // comparisons.
      this.valueCallback = new NativeCompareCallback(this.CompareUtf8Func);
      this.aggregateCallback = new NativeCompareCallback(this.CompareUtf16Func);
    }

    public bool IsDeterministic
    {
      get { return this.isDeterministic; }
    }

    public SqliteFunction Target
    {
      get { return this.func; }
    }

    public NativeCollationCallback RowCallback
    {
      get { return this.rowCallback; }
    }

    public NativeCollationCallback StepCallback
    {
      get { return this.stepCallback; }
    }

    public NativeFreeCallback FinalCallback
    {
      get { return this.finalCallback; }
    }

    public NativeCompareCallback ValueCallback
    {
      get { return this.valueCallback; }
    }

    public NativeCompareCallback AggregateCallback
    {
      get { return this.aggregateCallback; }
    }

    /// <summary>
    /// Passes the connection along with the raw context and argument pointers; a target that is not
    /// a ScalarFunction makes this a no-op.
    /// </summary>
    private void ExecScalarFunc(nint context, int argCount, nint args)
    {
      if (this.func is ScalarFunction)
        (this.func as ScalarFunction).BindValue(this.db, context, argCount, args);
    }

    private void StepFunc(nint context, int argCount, nint args)
    {
      if (this.func is SQLiteFunctionBase)
        (this.func as SQLiteFunctionBase).OnStep(this.db, context, argCount, args);
    }

    /// <summary>
    /// Called once per aggregate group after its steps; it does nothing unless the target is a
    /// SQLiteFunctionBase.
    /// </summary>
    private void FinalFunc(nint context)
    {
      if (this.func is SQLiteFunctionBase)
        (this.func as SQLiteFunctionBase).OnFinal(this.db, context);
    }

    /// <summary>
    /// Unlike the function callbacks, a target that is not a CollationFunction throws instead of
    /// being skipped.
    /// </summary>
    private int CompareUtf8Func(nint userData, int length1, nint string1, int length2, nint string2)
    {
      if (this.func is CollationFunction)
        return (this.func as CollationFunction).OnCompareUtf8(userData, length1, string1, length2, string2, this.db);
      else
        throw new InvalidOperationException();
    }

    private int CompareUtf16Func(nint userData, int length1, nint string1, int length2, nint string2)
    {
      if (this.func is CollationFunction)
        return (this.func as CollationFunction).OnCompareUtf16(userData, length1, string1, length2, string2, this.db);
      else
        throw new InvalidOperationException();
    }
  }
}
