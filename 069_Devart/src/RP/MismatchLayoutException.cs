namespace RP
{
  /// <summary>
  /// The exception that is thrown when layout version mismatch.
  /// </summary>
  class MismatchLayoutException : System.Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MismatchLayoutException"/> class.
    /// </summary>
    public MismatchLayoutException() : base("The layout stream was saved for another application.")
    {
    }
  }
}
