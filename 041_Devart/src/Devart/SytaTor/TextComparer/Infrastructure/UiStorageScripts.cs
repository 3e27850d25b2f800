/*
 * Holds a fixed pair of syntax-colored SQL table definitions, a source and a target, with matching
 * per-line markers. The constructor first loads foreground colors for four token kinds from the
 * "Text" option group of the shell options. It then builds each listing row by row as collections
 * of text fragments, and each fragment carries its own color. The two listings differ in one
 * column name and its position, in one FLOAT precision and in one column type, and each has its
 * empty row at a different place. If shell options are unavailable, nothing is built and every
 * public list stays null.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Infrastructure
{
  internal partial class UiStorageScripts
  {
    /// <summary>
    /// Per-line marker holding the kind of line, the block it belongs to and an offset point. All
    /// three are plain settable values.
    /// </summary>
    public class LineInfo
    {
      private LineImpact m_impact;
      private int m_blockId;
      private Point m_offset;

      public LineImpact Impact
      {
        get { return m_impact; }
        set { m_impact = value; }
      }

      public int BlockId
      {
        get { return m_blockId; }
        set { m_blockId = value; }
      }

      public Point Offset
      {
        get { return m_offset; }
        set { m_offset = value; }
      }
    }

    /// <summary>
    /// Immutable text fragment paired with the foreground color it is drawn in.
    /// </summary>
    public class StyledString
    {
      private readonly string m_text;
      private readonly Color m_foreColor;

      public StyledString(string text, Color foreColor)
      {
        m_text = text;
        m_foreColor = foreColor;
      }

      public string Text
      {
        get { return m_text; }
      }

      public Color ForeColor
      {
        get { return m_foreColor; }
      }
    }

    /// <summary>
    /// One listing row: its fragments in order, plus a location fixed at construction. The
    /// parameterless constructor uses Point.Empty, that is (0, 0).
    /// </summary>
    public class StyledStringsCollection : List<StyledString>
    {
      private readonly Point m_location;

      public StyledStringsCollection()
      {
        m_location = Point.Empty;
      }

      public StyledStringsCollection(Point location)
      {
        m_location = location;
      }

      public Point Location
      {
        get
        {
          return m_location;
        }
      }
    }

    /// <summary>
    /// Maps token kinds to colors and is filled by UpdateForeColors. Only Identifier, Keyword,
    /// Number and Operator get entries, so indexing any other kind throws KeyNotFoundException.
    /// </summary>
    private Dictionary<TokenChar, Color> m_foreColors;

    /// <summary>
    /// Stay null unless the constructor runs past its options check.
    /// </summary>
    private List<StyledStringsCollection> m_sourceMainTable = null;
    private List<StyledStringsCollection> m_targetMainTable = null;

    private List<LineInfo> m_sourceLineInfos = null;
    private List<LineInfo> m_targetLineInfos = null;
    
    public UiStorageScripts(LineScriptStorage lineStorage)
    {
      // Without shell options there are no color styles to read, so the constructor returns early
      // and leaves every table and line list null.
      if (Devart.Shell.ServiceManager.Options == null)
        return;

      // Must run before the rows are built, because every fragment below reads its color from
      // m_foreColors.
      UpdateForeColors();

      var sourceLineInfos = new List<LineInfo>();
      // Each side gets the same three markers: a block begin with id 2, a block end with id 4, and
      // another line with id 6 and offset (14, 4).
      sourceLineInfos.Add(new LineInfo() { Impact = LineImpact.BlockBegin, BlockId = 2 });
      sourceLineInfos.Add(new LineInfo() { Impact = LineImpact.BlockEnd, BlockId = 4 });
      sourceLineInfos.Add(new LineInfo() { Impact = LineImpact.OtherLine, BlockId = 6, Offset = new Point(14 , 4) });
      SourceLineInfos = sourceLineInfos;

      var targetLineInfos = new List<LineInfo>();
      targetLineInfos.Add(new LineInfo() { Impact = LineImpact.BlockBegin, BlockId = 2 });
      targetLineInfos.Add(new LineInfo() { Impact = LineImpact.BlockEnd, BlockId = 4 });
      targetLineInfos.Add(new LineInfo() { Impact = LineImpact.OtherLine, BlockId = 6, Offset = new Point(14 , 4) });
      TargetLineInfos = targetLineInfos;

      
      // Each side has eight rows. Every row uses the parameterless collection constructor, so
      // every Location is (0, 0).
      SourceMainTable = new List<StyledStringsCollection>();
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("CREATE TABLE ", m_foreColors[TokenChar.Keyword]),
        new StyledString("T_SORT", m_foreColors[TokenChar.Identifier]),
      });
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("ID ", m_foreColors[TokenChar.Identifier]),
        new StyledString("NUMBER", m_foreColors[TokenChar.Keyword]),
        new StyledString(",", m_foreColors[TokenChar.Operator]),
      });
      // This source-only column is at index 2. In the target it appears at index 4 as
      // COL_IN_TARGET with FLOAT(126).
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("COL_IN_SOURCE ", m_foreColors[TokenChar.Identifier]),
        new StyledString("FLOAT ", m_foreColors[TokenChar.Keyword]),
        new StyledString("(", m_foreColors[TokenChar.Operator]),
        new StyledString("63", m_foreColors[TokenChar.Number]),
        new StyledString("),", m_foreColors[TokenChar.Operator]),
      });
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("C4 ", m_foreColors[TokenChar.Identifier]),
        new StyledString("NUMBER", m_foreColors[TokenChar.Keyword]),
        new StyledString(",", m_foreColors[TokenChar.Operator]),
      });
      // An empty row is one fragment with an empty string, not an empty collection, so code
      // reading the row still finds one colored fragment.
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString(string.Empty, m_foreColors[TokenChar.Operator])
      });
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("C5 ", m_foreColors[TokenChar.Identifier]),
        new StyledString("DATE", m_foreColors[TokenChar.Keyword]),
        new StyledString(",", m_foreColors[TokenChar.Operator]),
      });
      // Both sides use the same column name here, with type LONG in the source and DATE in the
      // target.
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("COL_DIFFERENT ", m_foreColors[TokenChar.Identifier]),
        new StyledString("LONG", m_foreColors[TokenChar.Keyword]),
        new StyledString(")", m_foreColors[TokenChar.Operator]),
      });
      SourceMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("LOADING", m_foreColors[TokenChar.Keyword]),
        new StyledString(";", m_foreColors[TokenChar.Operator]),
      });

      TargetMainTable = new List<StyledStringsCollection>();
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("CREATE TABLE ", m_foreColors[TokenChar.Keyword]),
        new StyledString("T_SORT", m_foreColors[TokenChar.Identifier]),
      });
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("ID ", m_foreColors[TokenChar.Identifier]),
        new StyledString("NUMBER", m_foreColors[TokenChar.Keyword]),
        new StyledString(",", m_foreColors[TokenChar.Operator]),
      });
      // The target's empty row is at index 2 and the source's is at index 4. C4, C5 and the last
      // two rows sit at the same indexes on both sides.
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString(string.Empty, m_foreColors[TokenChar.Operator])
      });
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("C4 ", m_foreColors[TokenChar.Identifier]),
        new StyledString("NUMBER", m_foreColors[TokenChar.Keyword]),
        new StyledString(",", m_foreColors[TokenChar.Operator]),
      });
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("COL_IN_TARGET ", m_foreColors[TokenChar.Identifier]),
        new StyledString("FLOAT ", m_foreColors[TokenChar.Keyword]),
        new StyledString("(", m_foreColors[TokenChar.Operator]),
        new StyledString("126", m_foreColors[TokenChar.Number]),
        new StyledString("),", m_foreColors[TokenChar.Operator]),
      });
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("C5 ", m_foreColors[TokenChar.Identifier]),
        new StyledString("DATE", m_foreColors[TokenChar.Keyword]),
        new StyledString(",", m_foreColors[TokenChar.Operator]),
      });
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("COL_DIFFERENT ", m_foreColors[TokenChar.Identifier]),
        new StyledString("DATE", m_foreColors[TokenChar.Keyword]),
        new StyledString(")", m_foreColors[TokenChar.Operator]),
      });
      TargetMainTable.Add(new StyledStringsCollection()
      {
        new StyledString("LOADING", m_foreColors[TokenChar.Keyword]),
        new StyledString(";", m_foreColors[TokenChar.Operator]),
      });
    }

    /// <summary>
    /// The getters return the stored list itself, and only the constructor assigns these lists
    /// through the private setters.
    /// </summary>
    public List<StyledStringsCollection> SourceMainTable
    {
      get
      {
        return m_sourceMainTable;
      }
      private set
      {
        m_sourceMainTable = value;
      }
    }

    public List<StyledStringsCollection> TargetMainTable
    {
      get
      {
        return m_targetMainTable;
      }
      private set
      {
        m_targetMainTable = value;
      }
    }

    public List<LineInfo> SourceLineInfos
    {
      get
      {
        return m_sourceLineInfos;
      }
      private set
      {
        m_sourceLineInfos = value;
      }
    }

    public List<LineInfo> TargetLineInfos
    {
      get
      {
        return m_targetLineInfos;
      }
      private set
      {
        m_targetLineInfos = value;
      }
    }

    /// <summary>
    /// Rebuilds the color map from the active styles of the "Text" option group, looking each one
    /// up by the name Identifier, Keyword, Number or Operator. The cast to TextOptionGroup throws
    /// if that group is of another type.
    /// </summary>
    private void UpdateForeColors()
    {
      m_foreColors = new Dictionary<TokenChar, Color>();

      var group = (TextOptionGroup) Devart.Shell.ServiceManager.Options.GetOptionGroup("Text");

      m_foreColors[TokenChar.Identifier] = group.ActiveStyles["Identifier"].ForeColor;
      m_foreColors[TokenChar.Keyword] = group.ActiveStyles["Keyword"].ForeColor;
      m_foreColors[TokenChar.Number] = group.ActiveStyles["Number"].ForeColor;
      m_foreColors[TokenChar.Operator] = group.ActiveStyles["Operator"].ForeColor;
    }
  }
}
