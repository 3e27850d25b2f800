/*
 * Adapts the function base to a typed one-argument call, fixing the argument count at 1.
 * ConvertValue casts the first argument to TArg and forwards it with the connection to
 * InvokeTyped.
 */
using Devart.Common;

namespace Devart.Data.SQLite
{
  internal abstract class TypedScalarFunction<TArg, TResult> : ScalarFunction
  {
    public TypedScalarFunction()
      : base(1)
    {
    }

    public TypedScalarFunction(string name)
      : base(name, 1)
    {
    }

    protected sealed override object ConvertValue(object[] args, SQLiteConnection connection)
    {
      // A wrong argument type throws InvalidCastException, and a null argument with a value-type
      // TArg throws NullReferenceException.
      return (object) this.InvokeTyped((TArg) args[0], connection);
    }

    protected abstract TResult InvokeTyped(TArg arg, SQLiteConnection connection);
  }
}
