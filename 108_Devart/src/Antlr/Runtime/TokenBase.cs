/*
 * Abstract IToken base that fixes the channel and token-type numbers and exposes shared sentinel
 * tokens. Subclasses supply every accessor except text, which defaults to null with a setter that
 * ignores its value.
 */
using System;
using System.Security.Permissions;


namespace Antlr.Runtime
{
  [Serializable]
  internal abstract class TokenBase : IToken
  {
    public const int InvalidTokenType = 0;
    public const int SkipChannel = 2;
    public const int ReservedChannel = 1;

    public const int HiddenChannel = 99;

    public const int DefaultChannel = 0;
    public const int ErrorTokenType = 3;

    public static readonly int EofTokenType = -1;

    /// <summary>
    /// These sentinels are single shared StandardToken instances, so calling a setter on one
    /// changes it for every holder. InvalidToken and PlaceholderToken both have type 0 but are
    /// separate objects.
    /// </summary>
    public static readonly TokenBase EofToken = new StandardToken(EofTokenType);

    public static readonly TokenBase InvalidToken = new StandardToken(0);

    /// <summary>
    /// Types 0 (invalid) and 3 (error) are taken, and types defined by a grammar start at 4.
    /// </summary>
    public static readonly int MinUserTokenType = 4;

    public static readonly TokenBase PlaceholderToken = new StandardToken(0);

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int GetChannel();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract void SetChannel(int value);

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int GetCharPositionInLine();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract void SetCharPositionInLine(int value);

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int GetLine();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract void SetLine(int value);

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int GetTokenIndex();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract void SetTokenIndex(int value);

    /// <summary>
    /// Declared with new, so it hides object.GetType and returns the token type number instead.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public new abstract int GetType();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract void SetType(int value);

    [System.Runtime.CompilerServices.SpecialName]
    public virtual string GetText()
    {
      return null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetText(string value)
    {
      // nothing to do
    }
  }
}
