/*
 * Finds the databases on a server that have the tSQLt framework installed and turns each one into
 * a test database model. The query walks every online database, reads tSQLt.Info where it exists
 * and returns one row per hit. Read converts a single row into a model and adds it to the shared
 * context.
 */
using System;
using System.Data;
using DatabaseModels;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using ServerReaders;

namespace TsqltVersionProbe
{
    internal class TsqltVersionProbeQuery : ServerReaderBase
    {
        public TsqltVersionProbeQuery()
            : base("TestDatabase")
        {
        }

        public override string GetQuery(string condition)
        {
            // State 0 selects only online databases. Each name is escaped twice: quotes are
            // doubled for the string literal, and QUOTENAME wraps it for the identifier. A
            // database that fails is printed and skipped, so one error does not end the scan.
            return @"DECLARE @result AS TABLE (
  name SYSNAME,
  version NVARCHAR(32),
  clrversion NVARCHAR(32)
);

DECLARE
  @cur_db CURSOR,
  @db SYSNAME,
  @forString SYSNAME,
  @quetedForString SYSNAME,
  @withBraces SYSNAME;

SET @cur_db = CURSOR FOR SELECT name FROM sys.databases d WHERE d.state = 0 ORDER BY name;
OPEN @cur_db;
FETCH NEXT FROM @cur_db INTO @db;
WHILE @@fetch_status = 0
BEGIN
  SET @forString = REPLACE(@db, '''', '''''');
  SET @withBraces = QUOTENAME(@db);
  SET @quetedForString = REPLACE(@withBraces, '''', '''''');
BEGIN TRY
  INSERT @result EXECUTE (
  'IF OBJECT_ID(N''' + @quetedForString + '.tSQLt.Info'') IS NOT NULL
         SELECT N''' + @forString + ''' as name, Version, ClrVersion FROM ' + @withBraces + '.tSQLt.Info();');
END TRY
BEGIN CATCH
  PRINT 'Error. Database ' + '[' + @db + '], Code ' + CAST(ERROR_NUMBER() AS VARCHAR) + ': ' + ERROR_MESSAGE()
END CATCH;
  FETCH NEXT FROM @cur_db INTO @db;
END;
CLOSE @cur_db;

SELECT * FROM @result;";
        }

        public override void Read(IDataReader reader)
        {
            TestDatabaseModel tsQLtInfo = new TestDatabaseModel(new ObjectModelName(GetNameConverter()), GetLocation())
            {
                Name = reader.GetString(reader.GetOrdinal("name"))
            };
            // The CLR version becomes the primary version and the tSQLt version the secondary.
            // Both strings must parse as a Version, or the constructor throws.
            tsQLtInfo.SetPrimaryVersion(new Version(reader.GetString(reader.GetOrdinal("clrversion"))));
            tsQLtInfo.SetSecondaryVersion(new Version(reader.GetString(reader.GetOrdinal("version"))));
            // The parent is the server itself, referenced with an empty name.
            tsQLtInfo.Parent = new DbObjectReference
            {
                Name = string.Empty,
                Type = DbObjectType.Server
            };
            var database = tsQLtInfo;


            database.Members.AddLoadUpType(DbObjectType.Schema);

            Context.AddModel(database);
        }
    }
}
