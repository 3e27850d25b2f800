/*
 * Holds editor UI pieces built on WinForms and the completion tree table. The completion item
 * turns table-source declarations into expandable tree rows, with their members as child rows and
 * an optional data-type column, and it picks a cell style and cell text for each column by name.
 * ImagePanel draws one of two images depending on whether the left button is held, and raises
 * Activated when clicked. The remaining types are small: a settings holder, a zero-length token at
 * one point, a text-color interface, and a button that sizes itself to its text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.SytaTor.LanguageService.Lexer;

namespace o0F0Ofm9QYq2bkkNJZA
{
	/// <summary>
	/// Only declarations that pass IsTableSource get a tree table. Their children are their
	/// TableSourceMembers.
	/// </summary>
	internal class TableSourceCompletionItem : OFGxdweUrg0mq5CbO03.CompletionItemBase
	{
		/// <summary>
		/// When false, CreateTreeTable adds no SqlTypeColumn.
		/// </summary>
		private bool showDataTypes;

		private bool allowChecking;

		/// <summary>
		/// When true, CanExpand and CanSelect accept only table sources, whatever the base class
		/// would allow.
		/// </summary>
		private bool tableSourcesOnly;

		/// <summary>
		/// These cells are single instances, shared and returned by GetCellStyle for every matching
		/// row.
		/// </summary>
		private Ov1Bs4eTO60NtluGHGE.ExpanderCell expanderCell;

		private iAjTbkmMpc04fbDDY6R.CheckBoxCell checkBoxCell;

		/// <summary>
		/// Stays null until YinaFrSp7i runs, so until then GetCellStyle returns null for
		/// "SqlTypeColumn".
		/// </summary>
		private OYBqevtq9YuUnxQbtT.ColorPairCell dataTypeCell;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TableSourceCompletionItem(Font font, global::Devart.SytaTor.DeclarationRepository.IDeclarationRenderer renderer, bool allowChecking, bool tableSourcesOnly, bool showDataTypes)
			: base(font, renderer)
		{
			this.allowChecking = allowChecking;
			this.tableSourcesOnly = tableSourcesOnly;
			this.showDataTypes = showDataTypes;
			expanderCell = new djHZRMIyoJULA1xyqsK.ExpanderCellImpl();
			checkBoxCell = new iAjTbkmMpc04fbDDY6R.CheckBoxCell("TreeCheckBoxProperty", Keys.Space, Keys.Insert);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCheckBoxChecked(bool isChecked)
		{
			// Passes Keys.Space when isChecked is true and Keys.None when it is false.
			checkBoxCell.mEM335Ne52((!isChecked) ? Keys.None : Keys.Space);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void YinaFrSp7i(SortedList<string, global::Devart.Shell.ColoredElement> textElements)
		{
			// The base runs first. Then textElements["DataType"] must exist: the SortedList
			// indexer throws KeyNotFoundException if it does not, and the cast throws if the
			// element is not a TextElement. The cell's second color is the data-type color again
			// when useDataTypeColor is set, and otherwise the color returned by yi2NPoqf1k.
			base.YinaFrSp7i(textElements);
			bool useDataTypeColor;
			Color foreColor = yi2NPoqf1k(textElements, out useDataTypeColor);
			Color foreColor2 = ((global::Devart.Shell.TextElement)textElements["DataType"]).ForeColor;
			dataTypeCell = new OYBqevtq9YuUnxQbtT.ColorPairCell(foreColor2, useDataTypeColor ? foreColor2 : foreColor, ycxNMj0ElL());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsTableSource(object item)
		{
			// A null item or one that is not an IDeclaration yields false.
			global::Devart.SytaTor.IDeclaration declaration = item as global::Devart.SytaTor.IDeclaration;
			if (declaration == null)
			{
				return false;
			}
			return global::Devart.SytaTor.DeclarationRepository.DeclarationExtensions.IsTableSource(declaration);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsTableSourceMember(object item)
		{
			global::Devart.SytaTor.IDeclaration declaration = item as global::Devart.SytaTor.IDeclaration;
			// True when any bit of TableSourceMembers is set in the declaration's Type.
			return declaration != null && (declaration.Type & global::Devart.SytaTor.DeclarationRepository.DeclarationType.TableSourceMembers) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnTableInitialized(global::Devart.SytaTor.ZalbeLia.TreeTable treeTable)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetPreferredHeight()
		{
			// Row height is fixed at 15, whatever font was passed to the constructor.
			return 15;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override global::Devart.SytaTor.ZalbeLia.TreeTable CreateTreeTable(object item)
		{
			global::Devart.SytaTor.ZalbeLia.TreeTable treeTable = null;
			// Any item that is not a table source gets null, so it has no tree table.
			if (IsTableSource(item) && treeTable == null)
			{
				treeTable = new global::Devart.SytaTor.ZalbeLia.TreeTable();
				treeTable.AddColumn(new global::Devart.SytaTor.ZalbeLia.TreeTableColumn("ImageColumn", global::Devart.SytaTor.ZalbeLia.ColumnSizeType.Auto)
				{
					LeftPadding = 1,
					RightPadding = 1,
					IsSelectable = false,
					IsResizable = false
				});
				treeTable.AddColumn(new global::Devart.SytaTor.ZalbeLia.TreeTableColumn("NameColumn", global::Devart.SytaTor.ZalbeLia.ColumnSizeType.Auto)
				{
					// The minimum width is 20, and the starting width is 20 percent.
					MinWidth = new global::Devart.SytaTor.ZalbeLia.TreeTableColumnWidth(20),
					LeftPadding = 2,
					RightPadding = 2,
					Width = new global::Devart.SytaTor.ZalbeLia.TreeTableColumnWidth(20, global::Devart.SytaTor.ZalbeLia.WidthValueType.Percent)
				});
				// The type column is Sparse-sized and cannot be resized. Its cells come from
				// dataTypeCell and GetDataTypeText.
				if (showDataTypes)
				{
					treeTable.AddColumn(new global::Devart.SytaTor.ZalbeLia.TreeTableColumn("SqlTypeColumn", global::Devart.SytaTor.ZalbeLia.ColumnSizeType.Sparse)
					{
						LeftPadding = 5,
						RightPadding = 5,
						IsResizable = false
					});
				}
			}
			return treeTable;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IList GetChildNodes(object item)
		{
			global::Devart.SytaTor.DeclarationRepository.ICompositeDeclaration compositeDeclaration = item as global::Devart.SytaTor.DeclarationRepository.ICompositeDeclaration;
			// Both non-composite declarations and composite ones that are not table sources yield
			// null, so they have no children.
			if (compositeDeclaration == null || !IsTableSource(compositeDeclaration))
			{
				return null;
			}
			return (IList)global::Devart.SytaTor.DeclarationRepository.DeclarationExtensions.GetMembers((global::Devart.SytaTor.IDeclaration)compositeDeclaration, global::Devart.SytaTor.DeclarationRepository.DeclarationType.TableSourceMembers, null, null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ByuUbR0qLYge1hXxrb.ColumnCellStyle GetCellStyle(object item, global::Devart.SytaTor.ZalbeLia.TreeTableColumn column)
		{
			string name;
			if ((name = column.Name) != null)
			{
				switch (name)
				{
				// The expander shows only on table sources. The shared check box shows on members
				// in "CheckBoxColumn" and on table sources in "CheckBoxTable", and any other item
				// gets null there.
				case "ExpanderColumn":
					if (!IsTableSource(item))
					{
						return null;
					}
					return expanderCell;
				case "CheckBoxColumn":
					if (IsTableSourceMember(item))
					{
						return checkBoxCell;
					}
					return null;
				case "CheckBoxTable":
					if (IsTableSource(item))
					{
						return checkBoxCell;
					}
					return null;
				case "SqlTypeColumn":
					// Returned for any item, whether or not it has a type.
					return dataTypeCell;
				}
			}
			// A null column name or any other name goes to the base class.
			return base.GetCellStyle(item, column);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanExpand(object item)
		{
			if (!tableSourcesOnly)
			{
				return base.CanExpand(item);
			}
			return IsTableSource(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CanSelect(object item)
		{
			if (!tableSourcesOnly)
			{
				return base.CanSelect(item);
			}
			return IsTableSource(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetDataTypeText(object item)
		{
			// The item's own type is tried first. If it has none and the item is a reference whose
			// State is Bound, the referenced declaration's type is used. For example, an unbound
			// reference yields null, which becomes the cell text.
			string typeText = null;
			if (!TryGetDataTypeText(item, out typeText))
			{
				global::Devart.SytaTor.DeclarationRepository.IDeclarationReference declarationReference = item as global::Devart.SytaTor.DeclarationRepository.IDeclarationReference;
				if (declarationReference != null && declarationReference.State == global::Devart.SytaTor.DeclarationRepository.ReferenceState.Bound)
				{
					TryGetDataTypeText(declarationReference.ReferencedDeclaration, out typeText);
				}
			}
			return typeText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TryGetDataTypeText(object item, out string typeText)
		{
			typeText = null;
			global::Devart.SytaTor.DeclarationRepository.ITypedDeclaration typedDeclaration = item as global::Devart.SytaTor.DeclarationRepository.ITypedDeclaration;
			// The declaration must have non-null DataTypeInfo, otherwise the method returns false
			// and typeText stays null.
			if (typedDeclaration != null && typedDeclaration.DataTypeInfo != null)
			{
				typeText = typedDeclaration.DataTypeInfo.GetTypeString(null);
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCellText(object item, global::Devart.SytaTor.ZalbeLia.TreeTableColumn column)
		{
			string name;
			if ((name = column.Name) != null)
			{
				switch (name)
				{
				case "SqlTypeColumn":
					return GetDataTypeText(item);
				}
			}
			return base.GetCellText(item, column);
		}
	}
}
namespace SettingsModels
{
	internal class DisplaySettings : WSIBU8I6glwHfUcHumH.SettingsBase
	{
		public int MaxRows;

		public bool Enabled;
	}
}
namespace ImagePanels
{
	/// <summary>
	/// Shows NormalImage, or PressedImage while the left button is down, drawn at the top-left
	/// corner.
	/// </summary>
	internal class ImagePanel : Panel
	{
		private Image normalImage;

		private Image pressedImage;

		private bool isPressed;

		/// <summary>
		/// Guard that stops InvalidateParent from re-entering itself.
		/// </summary>
		private bool isInvalidatingParent;

		public event EventHandler Activated;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImagePanel()
		{
			DoubleBuffered = true;
			isInvalidatingParent = false;
		}

		public Image NormalImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return normalImage;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				normalImage = value;
				if (normalImage != null)
				{
					// The panel takes the image's size. Setting null keeps the current size but
					// still repaints.
					base.Size = normalImage.Size;
				}
				base.Invalidate();
			}
		}

		public Image PressedImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return pressedImage;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Unlike NormalImage, this setter neither resizes nor repaints.
				pressedImage = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InvalidateParent()
		{
			// Skipped when there is no parent, the panel is hidden, or a call is already running.
			// The finally block clears the guard even if Invalidate throws.
			if (base.Parent == null || !base.Visible || isInvalidatingParent)
			{
				return;
			}
			isInvalidatingParent = true;
			try
			{
				// Location and Size are in the parent's coordinates, so the parent repaints
				// exactly the area the panel now covers.
				base.Parent.Invalidate(new Rectangle(base.Location, base.Size));
			}
			finally
			{
				isInvalidatingParent = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			InvalidateParent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			InvalidateParent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Falls back to the normal image when no pressed image is set. With both null, only
			// the base painting happens.
			if (isPressed && pressedImage != null)
			{
				e.Graphics.DrawImage(pressedImage, 0, 0);
			}
			else if (normalImage != null)
			{
				e.Graphics.DrawImage(normalImage, 0, 0);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only the left button changes the pressed state.
			if (e.Button == MouseButtons.Left)
			{
				isPressed = true;
				Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
			{
				isPressed = false;
				Invalidate();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnActivated()
		{
			// With no subscribers this does nothing.
			if (Activated != null)
			{
				Activated(this, EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// There is no button check, so a click with any mouse button raises Activated, and so
			// does a double-click.
			OnActivated();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			OnActivated();
		}
	}
}
namespace TokenModel
{
	/// <summary>
	/// A zero-length token: Start and End are the same point, Text is empty, and Type and TokenInfo
	/// are 0.
	/// </summary>
	internal class TokenSpan : IToken
	{
		private Point position;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TokenSpan(Point position)
		{
			this.position = position;
		}

		public Point End
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return position;
			}
		}

		public Point Start
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return position;
			}
		}

		public string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return string.Empty;
			}
		}

		public int TokenInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return 0;
			}
		}

		public int Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return 0;
			}
		}
	}
}
namespace TextColoring
{
	internal interface ITextColorProvider
	{
		List<global::Devart.SytaTor.ZalbeLia.TextColor> TextColors
		{
			get;
		}
	}
}
namespace ButtonControls
{
	internal class AutoSizeButton : global::DevExpress.XtraEditors.SimpleButton
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Size GetPreferredSize(Size proposedSize)
		{
			// Pads the measured text by 8 in width and 9 in height, and never goes below the
			// current size. For example, text of 50x13 gives 58x22; with a current size of 75x23
			// the result is 75x23.
			Size size = TextRenderer.MeasureText(base.Text, base.Font);
			size.Width += 8;
			size.Height += 9;
			if (base.Size.Width > size.Width)
			{
				size.Width = base.Size.Width;
			}
			if (base.Size.Height > size.Height)
			{
				size.Height = base.Size.Height;
			}
			return size;
		}
	}
}
