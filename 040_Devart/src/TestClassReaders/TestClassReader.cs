/*
 * Loads each tSQLt test class of the current database as a schema model and tags it with the
 * Procedure load-up type, which SchemaTestsReader later clears.
 */
using ServerReaders;
using System.Runtime.CompilerServices;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.SytaTor.TestSupport.SqlServer;

namespace TestClassReaders
{
internal class TestClassReader : ServerReaderBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TestClassReader() : base("TestClass")
    {
        // Overwrites the name passed to the base constructor, so this reader is known as
        // TestClasses.
        this.Name = "TestClasses";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void AfterFetch()
    {
        // Clears the Schema load-up type from the parent's members once the classes are fetched.
        this.Context.Parent.Members.RemoveLoadUpType(DbObjectType.Schema);
        base.AfterFetch();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string context)
    {
        return "SELECT tc.name, DB_NAME() [database] FROM tSQLt.TestClasses tc;";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
        // Each class row becomes a schema model under a database reference, and Procedure is added
        // to its load-up types, the same type SchemaTestsReader.AfterFetch removes.
        var model = new SqlSchemaModel(this.GetLocation())
        {
            Name = reader.GetString(reader.GetOrdinal("name")),
            Parent = new DbObjectReference {
                Name = reader.GetString(reader.GetOrdinal("database")),
                Type = DbObjectType.Database
            }
        };
        ((DbObjectModel) model).Members.AddLoadUpType(DbObjectType.Procedure);

        this.Context.AddModel(model);
    }
}
}
