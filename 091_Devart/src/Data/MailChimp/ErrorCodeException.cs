/*
 * Placeholder that also stores an error ordinal. One constructor hands the error code to the base
 * with a null value; the other hands -1 and the given value.
 */
namespace Devart.Data.MailChimp
{
  internal class ErrorCodeException : ParameterCollection2.ParameterPlaceholder
  {
    private int errorOrdinal;

    public ErrorCodeException(int errorCode, int error)
      : base(errorCode, null, null)
    {
      SetErrorOrdinal(error);
    }

    public ErrorCodeException(object value, int error)
      : base(-1, null, value)
    {
      SetErrorOrdinal(error);
    }

    public int GetErrorOrdinal()
    {
      return errorOrdinal;
    }

    private void SetErrorOrdinal(int value)
    {
      errorOrdinal = value;
    }
  }
}
