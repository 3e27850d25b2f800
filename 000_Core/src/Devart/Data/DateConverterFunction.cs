// The SQLite function that a registered DateConverter answers: one date argument, read as SQLite's date text, turned into the converter's value (written from CallbackRegistry.RegisterConverter in 103).
namespace Devart.Data
{
  using Devart.Data.SQLite;

  internal sealed class DateConverterFunction<T> : TypedScalarFunction<object, object>
  {
    private readonly DateConverter<T> handler;

    public DateConverterFunction(string name, DateConverter<T> handler)
      : base(name)
    {
      this.handler = handler;
    }

    // A NULL date gives NULL.
    protected override object InvokeTyped(object arg, SQLiteConnection connection)
    {
      if (arg == null || arg is System.DBNull)
        return null;
      return handler.ConvertDateTime(DateTimeHelper.ToDateTime(arg));
    }
  }
}
