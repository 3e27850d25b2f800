namespace Devart.SytaTor
{
  /// <summary>An object that holds child objects (a connection holds its databases).</summary>
  public interface IContainerObject
  {
    /// <summary>The container's name (an object tree's path goes through it).</summary>
    string Name { get; }

    void InsertChild(int index, object child);

    /// <summary>Reads the container's children into the list (null: its own), through the command (null: its own),
    /// again when forced, grouped as the schema type tells.</summary>
    void CreateChildren(System.Collections.IList list, Devart.SytaTor.Data.IDbCommandExtension command, bool force, SchemaType schemaType, Devart.Shell.IAsyncOperation asyncOperation);
  }
}
