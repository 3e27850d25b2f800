/*
 * Which qualifier to add to a name: table, schema or database.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public enum QualificationType
  {
    AppendTable,
    AppendSchema,
    AppendDatabase,
  }
}
