/*
 * Combo box whose text area is drawn by the property browser's painter, which uses TypeNamesLookup
 * to show the selected item's name followed by its type.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using System.Collections.Generic;

namespace Devart.Shell.Controls
{
	class ComboBoxEditEx : ComboBoxEdit
	{
		public IDictionary<object, string> TypeNamesLookup
		{
			get
			{
				return typeNamesLookup;
			}
			set
			{
				typeNamesLookup = value;
			}
		}

		protected override BaseControlPainter Painter
		{
			get
			{
				// Created on first use and then reused for the life of the edit.
				if (painter == null)
				{
					painter = new PropertyBrowserControl.ComboBoxEditExPainter();
				}
				return painter;
			}
		}

		private PropertyBrowserControl.ComboBoxEditExPainter painter;
		private IDictionary<object, string> typeNamesLookup;
	}
}
