namespace Devart.Shell
{
  /// <summary>
  /// Named values of <see cref="ILaysenseInfo.LaysenseStatus"/>. The property is an int (its
  /// implementer returns codes of its own licence source, positive numbers), so these are int
  /// constants. Unknown is 0, the value an implementer holds before it has read its licence data;
  /// the other named states are negative so that no code a licence source returns can be taken
  /// for one of them.
  /// </summary>
  public static class LaysenseStatus
  {
    /// <summary>The status has not been read.</summary>
    public const int Unknown = 0;

    /// <summary>The product has no licence data.</summary>
    public const int Missing = -1;

    /// <summary>The product does not use this kind of licence.</summary>
    public const int NotSupported = -2;

    /// <summary>The licence data say the product is not licensed.</summary>
    public const int Unlicensed = -3;

    /// <summary>The product is registered.</summary>
    public const int Registered = -4;

    /// <summary>The product has a regular (bought) licence.</summary>
    public const int RegularLicense = -5;

    /// <summary>The licence is activated.</summary>
    public const int LaysenseIsActivated = -6;
  }
}
