/*
 * Turns the columns of an insert marked to be updated on insert into follow-up updates for the
 * created row. GetUpdatableValues picks those columns lazily. RowUpdateBuilder.BuildRowUpdates
 * turns each one into a single-column SqlUpdate filtered on the new row's Id and wraps it in a
 * ContentUpdateCommand.
 */
namespace Devart.Data.Marketo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Devart.Data.Expressions;

    internal partial class InsertUpdateBuilder : MarketoBatchQuery
    {
        /// <summary>
        /// Maps a row id to the commands that update that row after the insert.
        /// </summary>
        public Func<int, ContentUpdateCommand[]> RowUpdatesFactory { get; private set; }

        /// <summary>
        /// Pairs each column with the value at the same index, so Values must have at least as many
        /// entries as Columns. Being an iterator, the field lookups run only when the result is
        /// enumerated.
        /// </summary>
        private IEnumerable<KeyValuePair<SqlColumn, SqlNode>> GetUpdatableValues(SqlInsert statement)
        {
            for (int i = 0; i < statement.Columns.Count; i++)
            {
                if (GetObject().FindField(statement.Columns[i].Name).UpdateOnInsert)
                    yield return new KeyValuePair<SqlColumn, SqlNode>(statement.Columns[i], statement.Values[i]);
            }
        }

        private sealed partial class RowUpdateBuilder
        {
            public ContentUpdateCommand[] BuildRowUpdates(int id)
            {
                // Nothing is read yet; the lazy sequence is walked by the ToArray call at the end.
                IEnumerable<KeyValuePair<SqlColumn, SqlNode>> updatableValues = owner.GetUpdatableValues(insertStatement);
                SqlColumn idColumn = new SqlColumn();
                idColumn.Name = "Id";
                idColumn.TableName = entity.Name;
                // This one Id = id condition is shared by every generated update.
                SqlBinary where = new SqlBinary(BinaryOperation.Equals, idColumn, new SqlConstant(id, SqlDataType.Int32));
                // Builds one update per updatable column. For example, inserting Name, HTML and
                // Folder with only Name and HTML flagged gives two commands. The HTML one is
                // flagged as content because its column name matches "HTML" exactly, case
                // included.
                var enumerable = Enumerable.Select(
                    Enumerable.Select(
                        Enumerable.Select(
                            updatableValues,
                            value => new { Key = value, isContentHTML = value.Key.Name == "HTML" }),
                        item => new
                        {
                            Identifier = item,
                            updateStatement = new SqlUpdate
                            {
                                Table = insertStatement.Table,
                                Columns = new List<SqlColumn> { item.Key.Key },
                                Values = new List<SqlNode> { item.Key.Value },
                                Where = where
                            }
                        }),
                    item => new ContentUpdateCommand(entity, item.updateStatement, client, item.Identifier.isContentHTML));
                return Enumerable.ToArray(enumerable);
            }
        }
    }
}
