/*
 * Sets the text formats for MailChimp dates and times. It also renders one placeholder kind by
 * picking a piece of a $-separated value.
 */
using System;

namespace Devart.Data.MailChimp
{
  internal class MailChimpDateFormat : ParameterBase
  {
    public override string GetDateTimeFormat()
    {
      return "yyyy-MM-dd HH:mm:ss";
    }
    public override string GetDateFormat()
    {
      return "yyyy-MM-dd";
    }
    public override string GetTimeFormat()
    {
      return "HH:mm:ss";
    }

    protected override string RenderPlaceholder(ParameterCollection2.ParameterPlaceholder parameter, IParameterCollection parameters)
    {
      if (parameter is ErrorCodeException)
      {
        // The placeholder's own value takes precedence, and otherwise the parameter at its
        // position supplies it.
        string parameterName = (parameter.GetValue() != null) ? (string)parameter.GetValue() : (string)parameters[parameter.GetPosition()].Value;

        if (string.IsNullOrEmpty(parameterName))
          throw new MailChimpException(String.Format("The property value '{0}' has not valid format.", parameterName), null);

        // For example, "a$b$c" with ordinal 1 renders "b", while ordinal 3 or more is rejected as
        // an invalid format.
        String[] substrings = parameterName.Split('$');
        if(((ErrorCodeException)parameter).GetErrorOrdinal() >= substrings.Length)
          throw new MailChimpException(String.Format("The property value '{0}' has not valid format.", parameterName), null);
        return substrings[((ErrorCodeException)parameter).GetErrorOrdinal()];
      }
      return base.RenderPlaceholder(parameter, parameters);
    }
  }
}
