namespace Devart.Data.Oracle
{
  /// <summary>
  /// The kind of a bind that the bind describe reads from protocol 12 on (BindRequest: 16 is b, 48 d,
  /// 80 c, any other a), which no file holds; nothing reads it further, so its values have no other names.
  /// </summary>
  internal enum BindKind
  {
    a,
    b,
    c,
    d
  }
}
