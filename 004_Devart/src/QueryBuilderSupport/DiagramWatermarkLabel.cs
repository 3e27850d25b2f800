using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.Diagram.Layout;
using Devart.Windows.Forms.XtraEditors;

namespace QueryBuilderSupport;

/// <summary>
/// Hint label centered over the diagram. It is visible only while the root model has no children
/// and never keeps focus.
/// </summary>
internal class DiagramWatermarkLabel : DLabelControl
{
	private Control parentControl;

	private readonly Diagram diagram;

	private bool showOnEmptyDiagram;

	private bool rootModelAttached;

	[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
	protected static extern int SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

	public DiagramWatermarkLabel()
	{
		base.AllowHtmlString = true;
	}

	public DiagramWatermarkLabel(Diagram c)
		: this()
	{
		diagram = c;
		if (c != null)
		{
			// The label adds itself to the diagram control, which makes that control its parent.
			c.ViewService.DrawService.DiagramControl.Controls.Add(this);
		}
	}

	public bool ShowOnEmptyDiagram
	{
		get
		{
			return showOnEmptyDiagram;
		}
		set
		{
			if (value == showOnEmptyDiagram)
			{
				return;
			}
			if (diagram == null)
			{
				// Toggling this needs a diagram, so the parameterless constructor only supports
				// leaving it false.
				throw new InvalidOperationException(Devart.Diagram.Localization.ExDiagramWatermarkShowOnEmptyDiagram);
			}
			// Old subscriptions are removed before new ones are added, so handlers are never
			// doubled.
			if (showOnEmptyDiagram)
			{
				AttachRootModel(false);
				diagram.ModelService.BindModel -= OnBindModel;
				diagram.ModelService.UnbindModel -= OnUnbindModel;
			}
			if (value)
			{
				AttachRootModel(true);
				diagram.ModelService.BindModel += OnBindModel;
				diagram.ModelService.UnbindModel += OnUnbindModel;
			}
			showOnEmptyDiagram = value;
		}
	}

	protected override void OnParentChanged(EventArgs c)
	{
		base.OnParentChanged(c);
		// Handlers move from the old parent to the new one, so no stale parent keeps calling the
		// label.
		if (parentControl != base.Parent)
		{
			if (parentControl != null)
			{
				parentControl.ControlAdded -= OnParentControlAdded;
				parentControl.SizeChanged -= OnParentSizeChanged;
			}
			parentControl = base.Parent;
			if (parentControl != null)
			{
				parentControl.ControlAdded += OnParentControlAdded;
				parentControl.SizeChanged += OnParentSizeChanged;
			}
		}
	}

	protected override void WndProc(ref Message c)
	{
		// Clearing Selectable keeps the label out of tab and click focus.
		if (base.GetStyle(ControlStyles.Selectable))
		{
			base.SetStyle(ControlStyles.Selectable, false);
		}
		// Message 7 is WM_SETFOCUS. Focus is passed to the parent and the message is not handled,
		// so the label never takes focus.
		if (c.Msg == 7)
		{
			if (base.Parent != null)
			{
				base.Parent.Focus();
			}
		}
		else
		{
			base.WndProc(ref c);
		}
	}

	protected override void OnMouseDown(MouseEventArgs c)
	{
		base.OnMouseDown(c);
		base.Parent?.Select();
	}

	private void AttachRootModel(bool attach)
	{
		if (rootModelAttached == attach)
		{
			return;
		}
		IRootModel rootModel = diagram.ModelService.RootModel;
		if (rootModel != null)
		{
			if (attach)
			{
				((IModel)rootModel).ChildAdded += OnRootChildrenChanged;
				((IModel)rootModel).ChildRemoved += OnRootChildrenChanged;
			}
			else
			{
				((IModel)rootModel).ChildAdded -= OnRootChildrenChanged;
				((IModel)rootModel).ChildRemoved -= OnRootChildrenChanged;
			}
			// The flag is set only when a root model existed. Otherwise the attach is retried on
			// the next bind.
			rootModelAttached = attach;
		}
	}

	private void OnUnbindModel(object c, EventArgs e)
	{
		AttachRootModel(false);
	}

	private void OnBindModel(object c, EventArgs e)
	{
		AttachRootModel(true);
		IModel rootModel = diagram.ModelService.RootModel;
		((Control)this).Visible = rootModel != null && ((ITreeItem<IModel>)rootModel).Children.Count == 0;
	}

	private void OnRootChildrenChanged(object c, ModelChildChangedEventArgs e)
	{
		bool focused = ((Control)this).Focused;
		((Control)this).Visible = ((ITreeItem<IModel>)diagram.ModelService.RootModel).Children.Count == 0;
		// If the label held focus when it was hidden, focus goes back to the diagram control so it
		// is not lost.
		if (!((Control)this).Visible && focused)
		{
			((Control)diagram.ViewService.DrawService.DiagramControl).Focus();
		}
	}

	/// <summary>
	/// Keeps the label behind any control added later.
	/// </summary>
	private void OnParentControlAdded(object c, ControlEventArgs e)
	{
		((Control)this).SendToBack();
	}

	private void OnParentSizeChanged(object c, EventArgs e)
	{
		((Control)this).Location = new Point((base.Parent.Width - ((Control)this).Width) / 2, (base.Parent.Height - ((Control)this).Height) / 2);
	}
}
