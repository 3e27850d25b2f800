using System.Drawing;

namespace VelneNo.Common
{
  /// <summary>
  /// A text range whose ends can be moved: the base of markers, tagged spans and the bounds of
  /// syntax nodes and tokens.
  /// </summary>
  public class MutableTextSpan : CellRange, VelneNo.Editor.IRange
  {
    private Point start;
    private Point end;
    private object tag;

    public MutableTextSpan()
    {
    }

    public MutableTextSpan(Point start, Point end)
    {
      this.start = start;
      this.end = end;
    }

    public MutableTextSpan(int startX, int startY, int endX, int endY)
      : this(new Point(startX, startY), new Point(endX, endY))
    {
    }

    public Point Start
    {
      get
      {
        return this.start;
      }
      set
      {
        this.start = value;
      }
    }

    public Point End
    {
      get
      {
        return this.end;
      }
      set
      {
        this.end = value;
      }
    }

    /// <summary>The start under the name 077's outlining reads (IRange).</summary>
    public Point StartPoint
    {
      get
      {
        return this.start;
      }
    }

    /// <summary>The end under the name 077's outlining reads (IRange).</summary>
    public Point EndPoint
    {
      get
      {
        return this.end;
      }
    }

    public Point LeftTop
    {
      get
      {
        return this.start;
      }
    }

    public Point RightBottom
    {
      get
      {
        return this.end;
      }
    }

    public Point bt()
    {
      return this.start;
    }

    public void bu(Point value)
    {
      this.start = value;
    }

    public Point bv()
    {
      return this.end;
    }

    public void bw(Point value)
    {
      this.end = value;
    }

    public bool bz()
    {
      return this.start == this.end;
    }

    public Point GetStart()
    {
      return this.start;
    }

    public Point GetEnd()
    {
      return this.end;
    }

    public void SetLocation(Point value)
    {
      this.start = value;
    }

    public void SetRightBottom(Point value)
    {
      this.end = value;
    }

    /// <summary>What the range stands for (a source keeps a highlighted token's identity here).</summary>
    public object GetTag()
    {
      return this.tag;
    }

    public void SetTag(object value)
    {
      this.tag = value;
    }

    public override string ToString()
    {
      return "(" + this.start.X + ", " + this.start.Y + ") - (" + this.end.X + ", " + this.end.Y + ")";
    }
  }
}
