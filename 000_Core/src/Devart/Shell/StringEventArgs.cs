using System;

namespace Devart.Shell
{
  /// <summary>An event that carries one string (a text cut or copied, a result message).</summary>
  public class StringEventArgs : EventArgs
  {
    private readonly string value;

    public StringEventArgs(string value)
    {
      this.value = value;
    }

    public string Value
    {
      get { return this.value; }
    }
  }
}
