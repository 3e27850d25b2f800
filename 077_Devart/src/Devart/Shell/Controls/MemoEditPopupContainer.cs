/*
 * Popup content for multi-line text editing: a MemoEdit fills a 300 by 200 container and is
 * exposed so the owning form can read its text. The button handlers either close the popup to
 * accept the edit or cancel it to discard the edit.
 */
using DevExpress.XtraEditors;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
	/// <summary>
	/// Реализация класса встроенного контейнера для редактирования многострочного текста.
	/// </summary>
	internal class MemoEditPopupContainer : DevExpress.XtraEditors.PopupContainerControl
	{
		private DevExpress.XtraEditors.MemoEdit memoEdit;

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>

		public MemoEditPopupContainer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Контрол DevExpress, который используется для редактирования комментариев.
		/// </summary>
		public DevExpress.XtraEditors.MemoEdit MemoEdit
		{
			get { return this.memoEdit; }
		}
		private void InitializeComponent()
		{
			this.memoEdit = new DevExpress.XtraEditors.MemoEdit();
			this.memoEdit.SuspendLayout();
			this.SuspendLayout();
			
			this.memoEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			
			this.Name = "MemoEditPopupContainer";
			this.Controls.Add(this.memoEdit);
			this.Size = new System.Drawing.Size(300, 200);
			this.memoEdit.ResumeLayout(false);
			this.ResumeLayout(false);
		}


		void OkButtonClick(Object sender, EventArgs e)
		{
			// Closes the popup through the owning editor, which accepts the value; CancelPopup in
			// the next handler drops it instead.
			OwnerEdit.ClosePopup();
		}

		void CloseButtonClick(Object sender, EventArgs e)
		{
			OwnerEdit.CancelPopup();
		}
	}
}
