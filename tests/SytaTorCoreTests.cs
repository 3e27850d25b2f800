using System.IO;
using System.Xml;
using Devart.Shell.Common.Utils;
using Devart.SytaTor;
using Xunit;

namespace Tests
{
  // Rules that 001's object documents and object search rest on (000_Core): the SQL LIKE pattern
  // of a data search and the project options of an object document (<Pinned>).
  public class SytaTorCoreTests
  {
    [Fact]
    public void DataSearchPatternEscapesLikeWildcardsAndTakesTheUsersOnes()
    {
      // The text may stand anywhere in the value; LIKE's own %, _ and [ are matched as they are.
      Assert.Equal("%50[%] [_]off[[]1]%", MiscUtils.GetSqlPattern("50% _off[1]", false, false));
      // With wildcards the user's * and ? become LIKE's % and _; a whole-text pattern is not widened.
      Assert.Equal("ord%_x", MiscUtils.GetSqlPattern("ord*?x", true, true));
      Assert.True(MiscUtils.WildCardExist("Ord*"));
      Assert.False(MiscUtils.WildCardExist("Orders"));
    }

    [Fact]
    public void PinnedOptionIsReadBetweenItsTagsAndAnotherTagIsRefused()
    {
      XmlTextReader reader = new XmlTextReader(new StringReader("<Options><Pinned>True</Pinned></Options>"));
      reader.ReadStartElement();
      XmlHelper.CheckTag(reader, "Pinned", false);
      Assert.Equal("True", reader.ReadString());
      XmlHelper.CheckTag(reader, "Pinned", true);
      Assert.Equal(XmlNodeType.EndElement, reader.NodeType);

      XmlTextReader other = new XmlTextReader(new StringReader("<Options><Locked>True</Locked></Options>"));
      other.ReadStartElement();
      Assert.Throws<XmlException>(() => XmlHelper.CheckTag(other, "Pinned", false));
    }
  }
}
