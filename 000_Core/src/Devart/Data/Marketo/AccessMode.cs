namespace Devart.Data.Marketo
{
  /// <summary>
  /// How a table's records are addressed: one by one with the id in the path (SingleEntity), as
  /// a batch (b, c, d, whose delete requests differ), or as a parent's members (MultipleEntities).
  /// </summary>
  internal enum AccessMode
  {
    SingleEntity,
    b,
    c,
    d,
    MultipleEntities
  }
}
