using System.Collections;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>Reads the objects of a collection into the list, through the command, again when forced, grouped as the schema type tells.</summary>
  public delegate void CreateObjectsDelegate(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation);
}
