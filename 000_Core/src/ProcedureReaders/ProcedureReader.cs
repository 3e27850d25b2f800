using System.Data;
using ServerReaders;

namespace ProcedureReaders
{
  /// <summary>
  /// Reads a test's source when the test (a procedure under its test class) is loaded up: the framework's list of
  /// tests joined to the modules' definitions, kept on the test's model under DefinitionKey. The query reads the
  /// framework's tests view, so it fails where the framework is not installed.
  /// </summary>
  internal class ProcedureReader : ServerReaderBase
  {
    /// <summary>The key of the test's source among its model's properties (beside the database's 0xfe and 0xff versions).</summary>
    public const byte DefinitionKey = 0xfd;

    public ProcedureReader()
      : base("TestDefinition")
    {
    }

    public override string GetQuery(string context)
    {
      return "SELECT t.TestClassName class, t.Name name, m.definition FROM tSQLt.Tests t JOIN sys.sql_modules m ON m.object_id = t.ObjectId;";
    }

    public override void Read(IDataReader reader)
    {
      var test = Context.Parent as Devart.SytaTor.DbObjectModels.DbObjectModel;
      if (test == null || test.Name != reader.GetString(reader.GetOrdinal("name"))
        || test.Parent?.Name != reader.GetString(reader.GetOrdinal("class")))
        return;
      test.Properties.SetProperty(DefinitionKey, reader.GetString(reader.GetOrdinal("definition")));
    }
  }
}
