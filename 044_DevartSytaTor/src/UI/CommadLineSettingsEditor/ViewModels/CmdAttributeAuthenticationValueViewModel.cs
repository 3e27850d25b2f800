/*
 * Edits a login/password pair as one attribute value. The two text fields are written into the
 * AuthenticationValues object that the converter reads from the model, and an outside change to
 * the value reloads the fields.
 */
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public class AuthenticationValues
	{
		// Fields
		string login;
		string password;
		public string Login { get { return login; } set { login = value; } }
		public string Password { get { return password; } set { password = value; } }
	}
	public class CmdAttributeAuthenticationValueViewModel : CmdAttributeValueViewModel
	{
		private string passwordValue;
		private string loginValue;
		/// <summary>
		/// True only while this view model writes the pair back, so OnAttributeValueChanged does
		/// not reload the fields it has just written.
		/// </summary>
		private bool isBindiv;
		string loginTooltip;
		string passwaordTooltip;
		
		public CmdAttributeAuthenticationValueViewModel(CmdEditorBuilderModel model, IAttributeValueConverter valueConverter,string loginTooltip, string passwaordTooltip)
			: base(model, valueConverter)
		{
			this.loginTooltip = loginTooltip;
			this.passwaordTooltip = passwaordTooltip;
		}

		public string LoginLabelText { get { return UISR.CmdSettingsEditorForm_Login; } }
		public string PasswaordLabelText { get { return UISR.CmdSettingsEditorForm_Password; } }

		public string LoginTooltip { get { return loginTooltip; } set { loginTooltip = value; OnPropertyChanged("LoginTooltip"); } }
		public string PasswaordTooltip { get { return passwaordTooltip; } set { passwaordTooltip = value; OnPropertyChanged("PasswaordTooltip"); } }

		public string LoginValue
		{
			get { return loginValue; }
			set
			{
				if (value != loginValue)
				{
					loginValue = value;
					OnPropertyChanged("LoginValue");
					UpdateAttributeValue();
				}
			}
		}
		public string PasswordValue
		{
			get { return passwordValue; }
			set
			{
				if (value != passwordValue)
				{
					passwordValue = value;
					OnPropertyChanged("PasswordValue");
					UpdateAttributeValue();
				}
			}
		}


		/// <summary>
		/// The converter must return an AuthenticationValues here: another type throws
		/// InvalidCastException, and null throws NullReferenceException. The same object is changed
		/// and then set back, which pushes it to the model and applies attributes.
		/// </summary>
		void UpdateAttributeValue()
		{
			this.isBindiv = true;
			AuthenticationValues values = (AuthenticationValues)this.AttributeValue;
			values.Login = this.LoginValue;
			values.Password = this.PasswordValue;
			this.AttributeValue = values;
			this.isBindiv = false;
		}

		/// <summary>
		/// For an outside change, each field that differs is reloaded, and its setter writes the
		/// pair back once more with the guard on. Fields that are unchanged stop at the setters'
		/// equality check.
		/// </summary>
		public override void OnAttributeValueChanged()
		{
			if (!this.isBindiv)
			{
				var values = (AuthenticationValues)this.AttributeValue;
				this.LoginValue = values.Login;
				this.PasswordValue = values.Password;
			}
			base.OnAttributeValueChanged();
		}

	}
}
