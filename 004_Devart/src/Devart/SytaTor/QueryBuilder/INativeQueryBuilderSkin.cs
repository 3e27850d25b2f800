/*
 * Theme colors for the query builder diagram. QueryBuilderDiagramSkin owns the check box, collapse
 * button, scroll bar and general query builder skins, plus one IQueryBuilderSkin per
 * TableSourceType, and its Update refreshes all of them from the visual style service. Each source
 * skin derives its column colors from the selected tab button background and from shell color
 * keys. The colors are stored when Update runs, so Update must run again before changed style
 * colors show.
 */
using System.Collections.Generic;
using Devart.SytaTor.Diagramming;
using Devart.Diagram;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.QueryBuilder
{
	internal sealed class QueryBuilderDiagramSkin : IDiagramSkin
	{
		/// <summary>
		/// Keyed by source type. The constructor fills Table, View, Query and TableFunction before
		/// the first Update.
		/// </summary>
		private Dictionary<TableSourceType, IQueryBuilderSkin> Skins = new Dictionary<TableSourceType, IQueryBuilderSkin>();

		public QueryBuilderDiagramSkin()
		{
			CheckBoxSkin = new CheckBoxSkin();
			QueryBuilderSkin = new QueryBuilderSkin();
			CollapseButtonSkin = new CollapseButtonSkin();
			ScrollBarSkin = new ScrollBarSkin();
			Skins.Add(TableSourceType.Table, new QueryBuilderTableSourceSkin());
			Skins.Add(TableSourceType.View, new QueryBuilderViewSourceSkin());
			Skins.Add(TableSourceType.Query, new QueryBuilderQuerySourceSkin());
			Skins.Add(TableSourceType.TableFunction, new QueryBuilderTableFunctionSourceSkin());
			// Runs after all the Skins entries are added, so the built-in source skins start out
			// with colors.
			this.Update();
		}

		public CheckBoxSkin CheckBoxSkin
		{
			get;
			private set;
		}

		public QueryBuilderSkin QueryBuilderSkin
		{
			get;
			private set;
		}

		public CollapseButtonSkin CollapseButtonSkin
		{
			get;
			private set;
		}

		public ScrollBarSkin ScrollBarSkin
		{
			get;
			private set;
		}

		public void RegisterSkin(TableSourceType type, IQueryBuilderSkin skin)
		{
			// Dictionary.Add throws ArgumentException for a type that is already registered,
			// including the four built-in ones. The new skin is not updated here, so its colors
			// stay at their defaults until the next Update.
			Skins.Add(type, skin);
		}

		public IQueryBuilderSkin GetSkin(TableSourceType type)
		{
			// The indexer throws KeyNotFoundException for a source type that was never registered.
			return Skins[type];
		}

		/// <summary>
		/// Refreshes the fixed skins first, then every registered source skin, including those
		/// added through RegisterSkin.
		/// </summary>
		public void Update()
		{
			CheckBoxSkin.Update();
			QueryBuilderSkin.Update();
			CollapseButtonSkin.Update();
			ScrollBarSkin.Update();
			foreach (KeyValuePair<TableSourceType, IQueryBuilderSkin> pair in Skins)
				pair.Value.Update();
		}
	}

	internal class QueryBuilderSkin
	{
		public Color SelectionColor
		{
			get;
			private set;
		}

		public Color OutLineColor
		{
			get;
			private set;
		}

		public Color SelectionOutLineColor
		{
			get;
			private set;
		}

		internal void Update()
		{
			IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
			// Selection and outline share the focused text box border color.
			SelectionColor = OutLineColor = service.GetColor(SkinColors.TextBoxBorderFocusedColor);
			SelectionOutLineColor = service.GetColor(SkinColors.GlyphsHighlightColor);
		}
	}

	/// <summary>
	/// Abstract base whose colors each source skin fills in during Update. The setters are
	/// protected, so only subclasses assign them.
	/// </summary>
	internal abstract class IQueryBuilderSkin
	{
		internal abstract void Update();

		public Color SelectionColor
		{
			get;
			protected set;
		}

		public Color ColumnBackColor
		{
			get;
			protected set;
		}

		public Color ColumnSelectedForeColor
		{
			get;
			protected set;
		}

		public Color SelectedColumnBackColorBottomTitle
		{
			get;
			protected set;
		}

		public Color SelectedColumnBackColorTop
		{
			get;
			protected set;
		}

		public Color SelectedColumnBackColorBottom
		{
			get;
			protected set;
		}

		public Color ColumnBackColorBottomTitle
		{
			get;
			protected set;
		}

		public Color ColumnBackColorTop
		{
			get;
			protected set;
		}

		public Color ColumnBackColorBottom
		{
			get;
			protected set;
		}

		public Color ColumnForeColor
		{
			get;
			protected set;
		}

		public Color ColumnSelectedForeTitleColor
		{
			get;
			protected set;
		}

		public Color ColumnForeTitleColor
		{
			get;
			protected set;
		}

		public Dimension ColumnOffsetLeft
		{
			get;
			protected set;
		}

		public float ColumnBorderWidth
		{
			get;
			protected set;
		}
	}

	internal class QueryBuilderTableSourceSkin : IQueryBuilderSkin
	{
		internal override void Update()
		{
			IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
			// Multiplying Luminosity by 1.0f leaves the tab color unchanged, so SelectionColor
			// equals it. The column background is then 10% higher in luminosity on dark themes and
			// 5% on light ones; a luminosity of 0.4, for example, becomes 0.44 or 0.42.
			HslColor headerBackColor = new HslColor(service.GetColor(SkinColors.TabButtonSelectedBackColor));
			headerBackColor.Luminosity *= 1.0f;
			SelectionColor = headerBackColor.ToColor();
			headerBackColor.Luminosity = headerBackColor.Luminosity * ((service.IsDark) ? 1.1f : 1.05f);
			ColumnBackColor = headerBackColor.ToColor();
			Color forecolor;
			ColumnForeColor = forecolor = service.GetColor(SkinColors.ControlNoFocusForecolor);
			// Selected and unselected column text share one color.
			ColumnSelectedForeColor = forecolor;

			SelectedColumnBackColorTop = service.GetColor(SkinColors.HighlightColor);
			SelectedColumnBackColorBottom = service.GetColor(SkinColors.HighlightSelectedColor);
			ColumnSelectedForeTitleColor = service.GetColor(SkinColors.ControlForeColor);
			ColumnForeTitleColor = ColumnForeColor;

			ColumnBorderWidth = 2f;
			// Table sources use no left offset. The view, query and table-function skins below set
			// 4 and are otherwise identical to this one.
			ColumnOffsetLeft = 0;
		}
	}

	internal class QueryBuilderViewSourceSkin : IQueryBuilderSkin
	{
		internal override void Update()
		{
			IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
			HslColor headerBackColor = new HslColor(service.GetColor(SkinColors.TabButtonSelectedBackColor));
			headerBackColor.Luminosity *= 1.0f;
			SelectionColor = headerBackColor.ToColor();
			headerBackColor.Luminosity = headerBackColor.Luminosity * ((service.IsDark) ? 1.1f : 1.05f);
			ColumnBackColor = headerBackColor.ToColor();
			Color forecolor;
			ColumnForeColor = forecolor = service.GetColor(SkinColors.ControlNoFocusForecolor);
			ColumnSelectedForeColor = forecolor;

			SelectedColumnBackColorTop = service.GetColor(SkinColors.HighlightColor);
			SelectedColumnBackColorBottom = service.GetColor(SkinColors.HighlightSelectedColor);
			ColumnSelectedForeTitleColor = service.GetColor(SkinColors.ControlForeColor);
			ColumnForeTitleColor = ColumnForeColor;

			ColumnBorderWidth = 2f;
			ColumnOffsetLeft = 4;
		}
	}

	internal class QueryBuilderQuerySourceSkin : IQueryBuilderSkin
	{
		internal override void Update()
		{
			IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
			HslColor headerBackColor = new HslColor(service.GetColor(SkinColors.TabButtonSelectedBackColor));
			headerBackColor.Luminosity *= 1.0f;
			SelectionColor = headerBackColor.ToColor();
			headerBackColor.Luminosity = headerBackColor.Luminosity * ((service.IsDark) ? 1.1f : 1.05f);
			ColumnBackColor = headerBackColor.ToColor();
			Color forecolor;
			ColumnForeColor = forecolor = service.GetColor(SkinColors.ControlNoFocusForecolor);
			ColumnSelectedForeColor = forecolor;

			SelectedColumnBackColorTop = service.GetColor(SkinColors.HighlightColor);
			SelectedColumnBackColorBottom = service.GetColor(SkinColors.HighlightSelectedColor);
			ColumnSelectedForeTitleColor = service.GetColor(SkinColors.ControlForeColor);
			ColumnForeTitleColor = ColumnForeColor;

			ColumnBorderWidth = 2f;
			ColumnOffsetLeft = 4;
		}
	}

	internal class QueryBuilderTableFunctionSourceSkin : IQueryBuilderSkin
	{
		internal override void Update()
		{
			IVisualStyleService service = ServiceManager.GetService<IVisualStyleService>();
			HslColor headerBackColor = new HslColor(service.GetColor(SkinColors.TabButtonSelectedBackColor));
			headerBackColor.Luminosity *= 1.0f;
			SelectionColor = headerBackColor.ToColor();
			headerBackColor.Luminosity = headerBackColor.Luminosity * ((service.IsDark) ? 1.1f : 1.05f);
			ColumnBackColor = headerBackColor.ToColor();
			Color forecolor;
			ColumnForeColor = forecolor = service.GetColor(SkinColors.ControlNoFocusForecolor);
			ColumnSelectedForeColor = forecolor;

			SelectedColumnBackColorTop = service.GetColor(SkinColors.HighlightColor);
			SelectedColumnBackColorBottom = service.GetColor(SkinColors.HighlightSelectedColor);
			ColumnSelectedForeTitleColor = service.GetColor(SkinColors.ControlForeColor);
			ColumnForeTitleColor = ColumnForeColor;

			ColumnBorderWidth = 2f;
			ColumnOffsetLeft = 4;
		}
	}
}
