/*
 * Fills in the parameters a SQL Server routine call leaves out, each with its declared default
 * value, but only when the call may omit them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlRoutineCallDescriptor : RoutineCallDescriptor
  {
    public SqlRoutineCallDescriptor(ISchemaObjectNameConverter nameConverter, Devart.Shell.TextSpan span)
      : base(nameConverter, span)
    { }

    private bool AllParamsNamed
    {
      get
      {
        // True when the list is empty, since no parameter is then unnamed.
        foreach (ParameterDescriptor item in Parameters)
        {
          if (!item.IsNamed)
            return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Fails if any omitted parameter lacks a DefaultValue property. With any positional argument,
    /// the omitted ones must be the trailing declared ones in order. For allParams a,b,c,d, rest
    /// c,d passes (d at 3, c at 2), while rest b,d fails because b sits at 1, not 2. An empty rest
    /// list returns true and adds nothing.
    /// </summary>
    protected override bool MapRestParameters(IList<IDeclaration> allParams, IList<IDeclaration> restParams)
    {
      foreach (IDeclaration param in restParams)
      {
        if (!param.Properties.IsPropertySupported("DefaultValue"))
          return false;
      }

      if (!AllParamsNamed)
      {
        int restIndex = restParams.Count - 1;
        for (int index = restIndex; index >= 0; index--)
        {
          int declIndex = allParams.IndexOf(restParams[index]);
          // When index equals restIndex the expected position is allParams.Count - 1, the last
          // declared parameter.
          if (declIndex < 0 || declIndex != allParams.Count - 1 - (restIndex - index))
            return false;
        }
      }

      foreach (var param in restParams)
      {
        string name = param.Name;
        AddParameter(name, param.Properties.GetProperty<string>("DefaultValue"), ExtractParameterType(param));
      }
      return true;
    }
  }
}
