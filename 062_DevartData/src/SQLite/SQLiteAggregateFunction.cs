/*
 * Keeps one accumulator per running aggregate group and drives the Step and Complete hooks from
 * native callbacks: StepCallback runs once per row, CompleteCallback once per group. Each group is
 * identified by the value the session's AggregateContext returns for the native context, so
 * several groups evaluated at once stay apart.
 */
using System;
using System.Collections.Generic;

namespace Devart.Data.SQLite
{
  public abstract class SQLiteAggregateFunction : SQLiteFunction
  {
    /// <summary>
    /// Accumulators keyed by that group value; an entry holds null until Step first assigns it.
    /// </summary>
    private Dictionary<long, object> agregateObjects;

    protected abstract void Step(object[] args, SQLiteConnection connection, ref object contextData);

    protected abstract object Complete(SQLiteConnection connection, object contextData);

    public SQLiteAggregateFunction(int argumentCount)
      : this((string) null, argumentCount)
    {
    }

    public SQLiteAggregateFunction(string name, int argumentCount)
      : base(name, argumentCount)
    {
      this.agregateObjects = new Dictionary<long, object>(2);
    }

    internal void StepCallback(SQLiteConnection connection, IntPtr context, int nArgs, IntPtr argsptr)
    {
      long key = unchecked ((long) connection.GetInternalConnection().Session.AggregateContext(context));
      object contextData;
      if (!this.agregateObjects.TryGetValue(key, out contextData))
      {
        contextData = (object) null;
        this.agregateObjects.Add(key, contextData);
      }
      this.Step(this.GetParameters(connection, nArgs, argsptr), connection, ref contextData);
      // Step takes the accumulator by ref and may replace it, so the new object is stored back.
      this.agregateObjects[key] = contextData;
    }

    internal void CompleteCallback(SQLiteConnection connection, IntPtr context)
    {
      object contextData = (object) null;
      long key = unchecked ((long) connection.GetInternalConnection().Session.AggregateContext(context));
      if (this.agregateObjects.ContainsKey(key))
      {
        contextData = this.agregateObjects[key];
        // Removing the entry lets a later group that gets the same context value start from null
        // again.
        this.agregateObjects.Remove(key);
      }
      this.SetReturnValue(connection, context, this.Complete(connection, contextData));
      // The accumulator is disposed only after SetReturnValue has handed the result to the
      // session.
      IDisposable disposable = contextData as IDisposable;
      if (disposable == null)
        return;
      disposable.Dispose();
    }
  }
}
