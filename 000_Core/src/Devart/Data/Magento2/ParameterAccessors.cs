namespace Devart.Data.Magento2
{
  /// <summary>
  /// The parameter and schema collections' members under the obfuscated names 090's readers and
  /// request builders call: fp tests a name (Contains), fn and fm take a parameter by name and by
  /// position, fr gives a name's position (IndexOf), br3 and br4 read and set a parameter's value,
  /// and bo1 takes a table by name (GetColumn).
  /// </summary>
  internal static class ParameterAccessors
  {
    public static bool fp(this IParameterCollection parameters, string name)
    {
      return parameters.Contains(name);
    }

    public static IParameter fn(this IParameterCollection parameters, string name)
    {
      return parameters[name];
    }

    public static IParameter fm(this IParameterCollection parameters, int index)
    {
      return parameters[index];
    }

    public static int fr(this IParameterCollection parameters, string name)
    {
      return parameters.IndexOf(name);
    }

    public static object br3(this IParameter parameter)
    {
      return parameter.Value;
    }

    public static void br4(this IParameter parameter, object value)
    {
      parameter.Value = value;
    }

    public static ISchemaProvider bo1(this IColumnCollection tables, string name)
    {
      return tables.GetColumn(name);
    }
  }
}
