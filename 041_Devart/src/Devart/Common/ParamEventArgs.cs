/*
 * Carries one or two read-only values as event arguments. The static From methods build them with
 * the type arguments inferred from the values passed.
 */
namespace Devart.Common
{
  public static class ParamEventArgs
  {
    public static ParamEventArgs<TParam> From<TParam>(TParam param)
    {
      return new ParamEventArgs<TParam>(param);
    }
    public static ParamEventArgs<TParam1, TParam2> From<TParam1, TParam2>(TParam1 param1, TParam2 param2)
    {
      return new ParamEventArgs<TParam1, TParam2>(param1, param2);
    }
  }

  public class ParamEventArgs<T> : System.EventArgs
  {
    /// <summary>
    /// Set once in the constructor and never checked for null.
    /// </summary>
    public readonly T Param;

    public ParamEventArgs(T param)
    {
      Param = param;
    }
  }

  public class ParamEventArgs<TParam1, TParam2> : System.EventArgs
  {
    /// <summary>
    /// Both values are fixed at construction; neither is validated.
    /// </summary>
    public readonly TParam1 Param1;
    public readonly TParam2 Param2;

    public ParamEventArgs(TParam1 param1, TParam2 param2)
    {
      Param1 = param1;
      Param2 = param2;
    }
  }
}
