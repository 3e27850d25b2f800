// Stand-in for DevExpress.XtraGrid.Registrator: the grid's list of view kinds (a registrator a view name) and the
// paint style each gives for a look and feel, which makes the view's view info and painter. A grid control
// that overrides RegisterAvailableViewsCore gives its views its own view info (the progress grid does).
using System.Collections.Generic;
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Registrator
{
  public class InfoCollection : List<BaseInfoRegistrator>
  {
    /// <summary>The registrator of that view name; the last one added wins.</summary>
    public BaseInfoRegistrator this[string viewName]
    {
      get { return FindLast(r => r.ViewName == viewName); }
    }
  }

  public abstract class BaseInfoRegistrator
  {
    public abstract string ViewName { get; }

    public abstract ViewPaintStyle PaintStyleByLookAndFeel(UserLookAndFeel lookAndFeel, string name);
  }

  public class GridInfoRegistrator : BaseInfoRegistrator
  {
    public override string ViewName
    {
      get { return "GridView"; }
    }

    /// <summary>The stand-in has one style for every look and feel: the grid view's own drawing.</summary>
    public override ViewPaintStyle PaintStyleByLookAndFeel(UserLookAndFeel lookAndFeel, string name)
    {
      return new GridPaintStyle();
    }
  }

  public class ViewPaintStyle
  {
    public virtual string Name
    {
      get { return "Default"; }
    }

    public virtual bool IsSkin
    {
      get { return false; }
    }

    public virtual bool CanUsePaintStyle
    {
      get { return true; }
    }

    public virtual BaseViewInfo CreateViewInfo(BaseView view)
    {
      return null;
    }

    public virtual BaseViewPainter CreatePainter(BaseView view)
    {
      return new BaseViewPainter(view);
    }

    /// <summary>The default appearances of the view's elements: the stand-in sets none.</summary>
    public virtual DevExpress.Utils.AppearanceDefaultInfo[] GetAppearanceDefaultInfo(BaseView view)
    {
      return new DevExpress.Utils.AppearanceDefaultInfo[0];
    }

    public virtual DevExpress.Utils.Drawing.BorderPainter GetBorderPainter(BaseView view, DevExpress.XtraEditors.Controls.BorderStyles border)
    {
      return new DevExpress.Utils.Drawing.BorderPainter();
    }

    public virtual void UpdateElementsLookAndFeel(BaseView view)
    {
    }

    public virtual void Dispose()
    {
    }

    public override string ToString()
    {
      return Name;
    }
  }

  public class GridPaintStyle : ViewPaintStyle
  {
    public override BaseViewInfo CreateViewInfo(BaseView view)
    {
      return new GridViewInfo((GridView)view);
    }

    public virtual GridElementsPainter CreateElementsPainter(BaseView view)
    {
      return new GridElementsPainter(view);
    }

    public virtual GroupDrawMode GetGroupDrawMode(BaseView view)
    {
      GridView grid = view as GridView;
      return grid == null ? GroupDrawMode.Default : grid.OptionsView.GroupDrawMode;
    }
  }
}

namespace DevExpress.XtraGrid.Views.Base
{
  /// <summary>Draws a view: the stand-in's views draw themselves.</summary>
  public class BaseViewPainter
  {
    public BaseViewPainter(BaseView view)
    {
      View = view;
    }

    public BaseView View { get; private set; }

    public virtual void Draw(DevExpress.Utils.Drawing.GraphicsCache cache, System.Drawing.Rectangle bounds)
    {
      View.Draw(cache, bounds);
    }
  }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
  /// <summary>Where a view's elements lie; IsNull for a view that has none yet.</summary>
  public abstract class BaseViewInfo
  {
    public virtual bool IsNull
    {
      get { return false; }
    }

    /// <summary>The height the view's content needs within that rectangle: here all of it.</summary>
    public virtual int CalcRealViewHeight(System.Drawing.Rectangle viewRect)
    {
      return viewRect.Height;
    }
  }
}

namespace DevExpress.XtraGrid.Views.Grid.Drawing
{
  /// <summary>The painters of a grid view's elements (headers, rows, cells); the grid view draws them itself.</summary>
  public class GridElementsPainter
  {
    public GridElementsPainter(DevExpress.XtraGrid.Views.Base.BaseView view)
    {
      View = view;
    }

    public DevExpress.XtraGrid.Views.Base.BaseView View { get; private set; }
  }
}

namespace DevExpress.Utils
{
  /// <summary>A default appearance of a named view element.</summary>
  public class AppearanceDefaultInfo
  {
    public AppearanceDefaultInfo(string name, AppearanceObject appearance)
    {
      Name = name;
      Appearance = appearance;
    }

    public string Name { get; private set; }

    public AppearanceObject Appearance { get; private set; }
  }
}

namespace DevExpress.Utils.Drawing
{
  /// <summary>Draws a border; the stand-in's controls draw their own, so it adds nothing.</summary>
  public class BorderPainter : ObjectPainter
  {
  }
}
