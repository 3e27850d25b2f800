namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of the server's REF values, which no file holds: RefDereferencer (the direct-mode REF)
  /// derives from it, the value readers return it, the provider base makes it and ValueSerializer writes
  /// it. Nothing calls a member through it.
  /// </summary>
  internal abstract class LobHandle
  {
  }
}
