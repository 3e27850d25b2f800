using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Tests
{
  // The cloud providers' SQL parser (080's generated Sql92 SqlExpressionParser, joined on SqlParserBase
  // with its missing rules, follow sets and tables), as Parser2's SqlStatementParser runs it: a statement
  // in, the statement's expression node out. The parser's classes are internal, so they are read by name.
  public class SqlExpressionParserTests
  {
    private static object Parse(string sql)
    {
      Type parserType = Type.GetType("Devart.Data.Internal.Parser.SqlStatementParser, Studio", true);
      object parser = Activator.CreateInstance(parserType, true);
      try
      {
        return parserType.GetMethod("ParseStatement").Invoke(parser, new object[] { sql });
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException;
      }
    }

    private static object Field(object node, string name)
    {
      return node.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(node);
    }

    [Fact]
    public void SelectWithWhereGroupByAndOrderByParsesIntoSelectNode()
    {
      object select = Parse("SELECT a, COUNT(*) FROM orders WHERE b = 'x' GROUP BY a ORDER BY a DESC");

      Assert.Equal("SqlSelect", select.GetType().Name);
      Assert.Equal(2, ((ICollection)Field(select, "Columns")).Count);
      Assert.Equal("orders", Field(Field(select, "From"), "Name"));
      Assert.Equal("SqlBinary", Field(select, "Where").GetType().Name);
      Assert.Equal(1, ((ICollection)Field(select, "GroupBy")).Count);
      Assert.Equal(1, ((ICollection)Field(select, "OrderBy")).Count);
    }

    [Fact]
    public void InsertWithValuesParsesIntoInsertNode()
    {
      object insert = Parse("INSERT INTO orders (id, note) VALUES (7, 'it''s')");

      Assert.Equal("SqlInsert", insert.GetType().Name);
      Assert.Equal("orders", Field(Field(insert, "Table"), "Name"));
      Assert.Equal(2, ((ICollection)Field(insert, "Columns")).Count);
      Assert.Equal(2, ((ICollection)Field(insert, "Values")).Count);
    }

    [Fact]
    public void UpdateWithSetAndWhereParsesIntoUpdateNode()
    {
      object update = Parse("UPDATE orders SET note = 'y', qty = 2 WHERE id = 7");

      Assert.Equal("SqlUpdate", update.GetType().Name);
      Assert.Equal(2, ((ICollection)Field(update, "Columns")).Count);
      Assert.Equal(2, ((ICollection)Field(update, "Values")).Count);
      Assert.Equal("SqlBinary", Field(update, "Where").GetType().Name);
    }

    [Fact]
    public void DeleteWithWhereParsesIntoDeleteNode()
    {
      object delete = Parse("DELETE FROM orders WHERE id = 7");

      Assert.Equal("SqlDelete", delete.GetType().Name);
      Assert.Equal("orders", Field(Field(delete, "Table"), "Name"));
      Assert.Equal("SqlBinary", Field(delete, "Where").GetType().Name);
    }

    [Fact]
    public void ACloneOfADeleteKeepsItsReturningSelect()
    {
      object delete = Parse("DELETE FROM orders WHERE id = 7");
      object returning = Parse("SELECT id FROM orders");
      delete.GetType().GetField("Returning", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(delete, returning);

      object clone = delete.GetType().GetMethod("Clone").Invoke(delete, null);

      Assert.Equal("SqlSelect", Field(clone, "Returning").GetType().Name);
      Assert.NotSame(returning, Field(clone, "Returning"));
    }

    [Fact]
    public void KeywordsAreReadTheSameUnderATurkishCulture()
    {
      CultureInfo culture = Thread.CurrentThread.CurrentCulture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
      try
      {
        object select = Parse("SELECT a FROM orders INNER JOIN items ON orders.id = items.id");
        object union = Parse("SELECT a FROM orders INTERSECT SELECT a FROM items");

        Assert.Equal("Inner", Field(Field(select, "From"), "JoinType").ToString());
        Assert.Equal("Intersect", Field(union, "UnionType").ToString());
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    [Fact]
    public void DistinctOfTheFirstSelectOfAUnionStaysOnIt()
    {
      object union = Parse("SELECT DISTINCT a FROM t UNION SELECT b FROM u");

      Assert.Equal("SqlUnion", union.GetType().Name);
      Assert.True((bool)Field(Field(union, "Left"), "IsDistinct"));
      Assert.False((bool)Field(Field(union, "Right"), "IsDistinct"));
    }

    [Fact]
    public void LikeAndInTakeTheWholeSumOnTheirLeft()
    {
      Assert.Equal("SqlLike", Field(Parse("SELECT a FROM t WHERE b + 1 LIKE 'x'"), "Where").GetType().Name);
      Assert.Equal("SqlIn", Field(Parse("SELECT a FROM t WHERE b + 1 IN (2, 3)"), "Where").GetType().Name);
    }

    [Fact]
    public void SyntaxErrorIsReportedWithItsPosition()
    {
      InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => Parse("SELECT FROM orders"));

      Assert.Contains("line 1, column 8", error.Message);
    }

    [Fact]
    public void AStringOverTwoLinesStartsAtItsQuote()
    {
      string sql = "SELECT a FROM t WHERE b = 'x\r\ny'";
      object parser = Activator.CreateInstance(Type.GetType("Devart.Data.Internal.Parser.SqlStatementParser, Studio", true), true);
      parser.GetType().GetMethod("ParseStatement").Invoke(parser, new object[] { sql });
      object token = Assert.Single(((IEnumerable)Field(Field(parser, "lexer"), "tokenBuffer")).Cast<object>(), t => t.GetType().Name == "SqlToken" && (int)Field(t, "StopIndex2") == 1);
      Assert.Equal(sql.IndexOf('\''), Field(token, "StartOffset"));
    }
  }
}
