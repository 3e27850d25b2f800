/*
 * Loads every tSQLt test of the current database as a procedure model placed under its test-class
 * schema and database. After fetching, it clears the Procedure load-up type from the members two
 * levels above the reader's parent.
 */
using SchemaTestReaders;
using ServerReaders;
using System.Runtime.CompilerServices;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.SytaTor.TestSupport.SqlServer;

namespace SchemaTestReaders
{

internal class SchemaTestsReader : ServerReaderBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SchemaTestsReader() : base("Test")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void AfterFetch()
    {
        // Context.Parent.Parent.Object must be set when this runs; each of its members loses the
        // Procedure load-up type, the same type TestClassReader.Read adds to its schema models.
        foreach(var item in this.Context.Parent.Parent.Object.Members.GetMembers())
        {
            item.Members.RemoveLoadUpType(DbObjectType.Procedure);
        }
        base.AfterFetch();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string context)
    {
        // Lists all tests of the database at once, not just one class, and DB_NAME() supplies the
        // database name for each row's parent chain.
        return "SELECT t.Name name, t.TestClassName class, DB_NAME() [database] FROM tSQLt.Tests t;";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
        var model = new SqlProcedureModel(new ObjectModelName(this.GetNameConverter()), this.GetLocation())
        {
            Name = reader.GetString(reader.GetOrdinal("name")),
            Parent = new DbObjectReference {
                Name = reader.GetString(reader.GetOrdinal("class")),
                Type = DbObjectType.Schema,
                Parent = new DbObjectReference {
                    Name = reader.GetString(reader.GetOrdinal("database")),
                    Type = DbObjectType.Database
                }
            }
        };

        this.Context.AddModel(model);
    }
}
}
