/*
 * How a column's size is set: absolute, automatic or sparse.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public enum ColumnSizeType
  {
    Absolute,
    Auto,
    Sparse,
  }
}
