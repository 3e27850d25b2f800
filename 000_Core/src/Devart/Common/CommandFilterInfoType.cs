namespace Devart.Common
{
  /// <summary>What a CommandFilterInfo reads its filter from: the WHERE clause of a table's select statement.</summary>
  internal enum CommandFilterInfoType
  {
    Table
  }
}
