/*
 * Hosts one lazily created source code editor for a comparison unit, optionally backed by a
 * language service. The editor is set up for inline use without gutter, outlining or current-line
 * highlighting. SetParent docks the editor into a parent control or detaches it. While attached,
 * each TextPainted event is re-raised as Render, carrying a GdiPlusEditorRenderer over that
 * paint's Graphics. Dispose releases the editor, and a later GetEditor call builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.SytaTor;

namespace Devart.Shell.TextCompare
{
	class NativeCompareUnitHost : IComparableHost, IDisposable
	{
		private ILanguageService languageService;

		public NativeCompareUnitHost(ILanguageService languageService)
		{
			this.languageService = languageService;
		}

		private ICodeEditor editor;

		public ITextEditorEx GetEditor()
		{
			if (this.editor == null)
			{
				// Created on the first call only; later calls return the same instance until
				// Dispose clears it.
				this.editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Source);
				editor.SetProperty("GutterVisible", false);
				editor.SetProperty("AllowOutlining", false);
				editor.SetProperty("DrawLineModifiers", false);
				editor.SetProperty("DrawStatementContours", false);
				editor.SetProperty("Inplaced", true);
				editor.SetProperty("BorderVisible", false);
				editor.SetProperty("EolSymbol", 'n');
				editor.SetProperty("HighlightCurrentLine", false);
				if (this.languageService != null)
				{
					this.languageService.CreateEditorSource(editor);
				}
				editor.SetProperty("PopupMenuId", "TextComparePopup");
			}
			return this.editor;
		}

		public event RenderEventHandler Render;

		public void SetParent(IServiceProvider sp, Control parent)
		{
			Control ctl = this.GetEditor() as Control;
			// A null parent removes the editor from whatever control holds it and leaves the paint
			// subscription in place.
			if (parent == null)
			{
				if (ctl.Parent != null)
					ctl.Parent.Controls.Remove(ctl);
				return;
			}
			// Padding is set on the parent's own parent, so the parent must already sit inside
			// another control.
			parent.Parent.Padding = new Padding(1);
			ctl.Dock = DockStyle.Fill;
			ctl.Parent = parent;
			// Subscribed on each non-null SetParent call; any earlier subscription is removed first
			// so only one handler stays attached.
			this.editor.TextPainted -= this.OnTextPainted;
			this.editor.TextPainted += this.OnTextPainted;
		}

		void OnTextPainted(object sender, TextPaintEventArgs e)
		{
			if (this.Render != null)
				this.Render(this, new RenderEventArgs(new GdiPlusEditorRenderer(this.editor, e.Graphics)));
		}

		void OnRender(object sender, RenderEventArgs e)
		{
			if (this.Render != null)
				this.Render(this, e);
		}

		public void Dispose()
		{
			if (this.editor != null)
			{
				this.editor.Dispose();
				this.editor = null;
			}
		}
	}
}
