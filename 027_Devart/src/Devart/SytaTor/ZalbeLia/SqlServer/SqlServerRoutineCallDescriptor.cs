/*
 * Maps the arguments of a SQL Server routine call to its parameters, filling parameters left out
 * of the call with their default values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlServerRoutineCallDescriptor : RoutineCallDescriptor
  {
    public SqlServerRoutineCallDescriptor(IIocContainer container, TextSpan pos)
      : base(container, pos)
    {
    }

    private bool AllParametersNamed
    {
      get
      {
        foreach (ParameterDescriptor parameter in Parameters)
        {
          if (!parameter.IsNamed)
            return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Omitted parameters are filled only when every one of them supports DefaultValue. If any
    /// argument is positional, they must also be the trailing parameters in order: with four
    /// parameters and two omitted, they must sit at indexes 2 and 3. Each is then added with its
    /// default, not as an output parameter.
    /// </summary>
    protected override bool MapRestParameters(
      IList<IDeclaration> parameters,
      IList<IDeclaration> restParameters)
    {
      foreach (IDeclaration restParameter in (IEnumerable<IDeclaration>) restParameters)
      {
        if (!restParameter.Properties.IsPropertySupported("DefaultValue"))
          return false;
      }
      if (!AllParametersNamed)
      {
        int lastIndex = restParameters.Count - 1;
        for (int index = lastIndex; index >= 0; --index)
        {
          int position = parameters.IndexOf(restParameters[index]);
          if (position < 0 || position != parameters.Count - 1 - (lastIndex - index))
            return false;
        }
      }
      foreach (IDeclaration restParameter in (IEnumerable<IDeclaration>) restParameters)
        AddParameter(restParameter.Name, GetParamDefaultValue(restParameter as TypedDeclaration), ExtractParameterType(restParameter), false);
      return true;
    }

    /// <summary>
    /// An explicit DefaultValue is used first. Otherwise a date or time type gets a quoted literal
    /// from GetDateTimeLiteral, and any other type uses the base default.
    /// </summary>
    protected override string GetParamDefaultValue(TypedDeclaration param)
    {
      string property = param.Properties.GetProperty<string>("DefaultValue");
      if (property != null)
        return property;
      if (((DataTypeInfo) param.DataTypeInfo).IsDateTimeType)
        return string.Format((IFormatProvider) CultureInfo.InvariantCulture, "'{0}'", (object) SqlObjectDescription.GetDateTimeLiteral(param.DataTypeInfo.Name));
      return base.GetParamDefaultValue(param);
    }
  }
}
