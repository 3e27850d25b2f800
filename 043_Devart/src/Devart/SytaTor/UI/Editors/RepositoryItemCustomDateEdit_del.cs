#pragma warning disable 1591
namespace Devart.SytaTor.UI.Editors
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using DevExpress.Utils;

	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Mask;
	using DevExpress.XtraEditors.Registrator;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraEditors.ViewInfo;
	using DevExpress.XtraEditors.Popup;

	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Utils;

using DevExpress.Data.Mask;


	/// <summary>
	/// An item within the XtraEditors.Repository.RepositoryItemManager object that represents the repository item for the CustomDateEdit editor.
	/// </summary>
	[Obsolete]
	public class RepositoryItemCustomDateEdit : RepositoryItemDateEdit, IProviderValueConverter
	{
		string formatOptionName, formatOptionGroupName;
		bool optionsSubscribed;

		/// <summary>
		/// Initializes a new instance of the RepositoryItemCustomDateEdit class with default settings.
		/// </summary>
		public RepositoryItemCustomDateEdit()
		{
			// The same culture pattern seeds the edit format, display format and mask so typed
			// text and shown text stay in one format until an option or SetFormats replaces it.
			string format = GetDefaultFormat();

			this.EditFormat.FormatType = FormatType.DateTime;
			this.EditFormat.FormatString = format;
			this.DisplayFormat.FormatString = format;
			this.Mask.EditMask = format;
			this.Mask.UseMaskAsDisplayFormat = true;
			this.AllowDropDownWhenReadOnly = DefaultBoolean.False;
		}

		protected override void Dispose(bool disposing)
		{
			// Clearing both names runs SubscribeToOptions with an empty pair, which detaches the
			// OptionsChanged handler so the service no longer holds this item after disposal.
			FormatOptionGroupName = FormatOptionName = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets or sets option name for subscription on formatting changes via IOptionService.
		/// </summary>
		[DefaultValue("")]
		public string FormatOptionName
		{
			get { return formatOptionName; }
			set { formatOptionName = value; SubscribeToOptions(); }
		}

		/// <summary>
		/// Gets or sets option group name for subscription on formatting changes via IOptionService.
		/// </summary>
		[DefaultValue("")]
		public string FormatOptionGroupName
		{
			get { return formatOptionGroupName; }
			set { formatOptionGroupName = value; SubscribeToOptions(); }
		}

		protected override EditorClassInfo EditorClassInfo
		{
			get { return CustomEditInfo.CustomDateInfo; }
		}

		/// <summary>
		/// Gets the default format string for the current culture.
		/// </summary>
		/// <returns>A string value that represents the default date time string.</returns>
		protected virtual string GetDefaultFormat()
		{
			return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
		}

		/// <summary>
		/// Converts a specified object to a System.DateTime structure.
		/// </summary>
		/// <param name="val">An object to be converted.</param>
		/// <returns>A structure that represents the converted object.</returns>
		protected override DateTime ConvertToDateTime(object val)
		{
			DateTime result = base.ConvertToDateTime(val);
			// A non-DateTime value that the base turns into MinValue (for example an empty string)
			// is shown as today instead; a real DateTime.MinValue passes through unchanged.
			if (!(val is DateTime) && result == DateTime.MinValue)
				return DateTime.Today;
			return result;
		}

		/// <summary>
		/// Sets the repository custom date edit formats for input, display and editing.
		/// </summary>
		/// <param name="format">The format string.</param>
		public virtual void SetFormats(string format)
		{
			this.EditFormat.FormatString = format;
			this.Mask.EditMask = format;
			// The display format is copied from the edit format so both stay identical after every
			// change.
			this.DisplayFormat.FormatString = this.EditFormat.FormatString;

			// Raises the properties-changed notification so bound editors repaint with the new
			// format.
			OnPropertiesChanged();
		}

		void SubscribeToOptions()
		{
			IOptionService opts = ServiceManager.TryGetService<IOptionService>();
			if (opts == null)
				return;
			// Both names must be non-empty before subscribing; setting either one to null or empty
			// removes the subscription.
			bool subscribe = !string.IsNullOrEmpty(FormatOptionGroupName) && !string.IsNullOrEmpty(formatOptionName);
			// The optionsSubscribed flag keeps the handler attached at most once, even though this
			// runs on every setter call.
			if (subscribe && !optionsSubscribed)
			{
				opts.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(OnOptionsChanged);
				optionsSubscribed = true;
			}
			else if (!subscribe && optionsSubscribed)
			{
				opts.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(OnOptionsChanged);
				optionsSubscribed = false;
			}
			// The current option value is applied right away, so a new subscription takes effect
			// before any change event arrives.
			if (subscribe)
				SetFormats(opts.GetValue(FormatOptionGroupName, formatOptionName).ToString());
		}

		void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			// Only events for this item's option group reformat the editor; other groups are
			// ignored.
			if (e.OptionGroupId == FormatOptionGroupName)
			{
				SetFormats(e.OptionGroup.GetValue<string>(formatOptionName));
			}
		}

		#region IProviderValueConverter Members

		/// <summary>
		/// Converts property value object to provider-specific value type.
		/// </summary>
		/// <param name="clrValue">object value to convert</param>
		/// <returns>resulting value</returns>
		public virtual object ConvertToProviderValue(object clrValue)
		{
			if (MiscUtils.IsNull(clrValue) || clrValue is DateTime)
				return clrValue;
			string s = clrValue as string;
			if (s == null)
				throw new NotSupportedException(string.Format("Conversion from {0} is not supported", clrValue.GetType().ToString()));
			DateTime val;
			// The exact parse uses the current edit format first; if it fails, DateTime.Parse
			// tries general formats and throws FormatException when nothing matches.
			if (!DateTime.TryParseExact(s, EditFormat.FormatString, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out val))
				val = DateTime.Parse(s);
			return val;
		}

		#endregion
	}

	/// <summary>
	/// An editor used to provide an ability to enter a valid date in a control.
	/// Implements the <c>DevExpress.XtraEditors.DateEdit</c> class.
	/// </summary>
	[Obsolete]
	public class CustomDateEdit : DateEdit
	{
		/// <summary>
		/// Gets the class information associated with a particular editor.
		/// </summary>
		protected override EditorClassInfo EditorClassInfo
		{
			get { return CustomEditInfo.CustomDateInfo; }
		}

		/// <summary>
		/// Creates a pop-up window specific for the editor.
		/// </summary>
		/// <returns>A pop-up window.</returns>
		protected override PopupBaseForm CreatePopupForm()
		{
			return new PopupCustomDateEditForm(this);
		}

		protected override bool AllowPopupTabOut
		{
			get { return false; }
		}
	}

	/// <summary>
	/// A pop-up form class for a <c>CustomDateEdit</c> editor.
	/// Implements the <c>DevExpress.XtraEditors.Popup.PopupDateEditForm</c> class.
	/// </summary>
	[Obsolete]
	public class PopupCustomDateEditForm : PopupDateEditForm
	{
		/// <summary>
		/// Initializes a new instance of the PopupCustomDateEditForm class using the 
		/// specified owner editor.
		/// </summary>
		/// <param name="ownerEdit">An owner editor to be used within a new pop-up windows.</param>
		public PopupCustomDateEditForm(DateEdit ownerEdit)
			: base(ownerEdit)
		{
		}

		/// <summary>
		/// Gets a value to be set to the owner editor when the pop-up window
		/// is closed using the OK button or the Enter key.
		/// </summary>
		public override object ResultValue
		{
			get
			{
				// An empty result falls back to the calendar's date, and any time part is dropped,
				// since this plain date editor keeps dates only.
				object result = MiscUtils.IsNull(base.ResultValue) ? Calendar.DateTime : base.ResultValue;
				if (result is DateTime)
					return ((DateTime)result).Date;
				return result;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (msg.Msg == (int)Win32.MessageType.WM_KEYDOWN && (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift)))
			{
				KeyEventArgs newArgs = new KeyEventArgs(keyData);
				// Tab moves focus among the popup's own controls, and Shift+Tab moves backwards,
				// instead of leaving the popup.
				SelectNextControl(base.ActiveControl, (ModifierKeys & Keys.Shift) == 0, false, true, true);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Override to disable capturing focused input for TextBox
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			// Keys aimed at a text box inside the popup go straight to it rather than through the
			// form's key preview.
			if (FromHandle(m.HWnd) is TextBoxBase)
				return false;
			return base.ProcessKeyPreview(ref m);
		}
	}
}
#pragma warning restore 1591
