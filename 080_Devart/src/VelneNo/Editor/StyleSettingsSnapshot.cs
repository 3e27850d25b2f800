/*
 * Keeps a copy of a StyleSettings' values, with the colour held as text, and can be linked to a
 * live instance. While linked, getters read through to the live settings and setters update both
 * the stored field and the live settings. When unlinked, only the stored fields are used. Capture
 * copies live values into the fields, and Attach links to a settings object and pushes the stored
 * values into it.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Xml.Serialization;

using VelneNo.Syntax;
using VelneNo.Common;

namespace VelneNo.Editor
{
    internal class StyleSettingsSnapshot
    {
        private StyleSettings settings;
        private bool isActive;
        private char horizontalChar = Defaults.ArrowChar;
        private char verticalChar = Defaults.MiddleDotChar;
        private char topLeftChar = Defaults.ParagraphChar;
        private char topRightChar = Defaults.UnderscoreChar;
        private char bottomLeftChar = Defaults.EllipsisChar;
        /// <summary>
        /// The colour is kept as text. Capture and Attach convert it with ColorText.ColorToText and
        /// ColorText.ParseColor.
        /// </summary>
        private string lineColorName = Defaults.TypeColor.Name;
	
		public StyleSettingsSnapshot()
		{

		}

		public StyleSettingsSnapshot( StyleSettings aSettings ) : this()
		{
			this.settings = aSettings;
		}
	
		/// <summary>
		/// Does nothing when unlinked. Because the getters read through while linked, each
		/// assignment takes the live value.
		/// </summary>
		public virtual void Capture ()
		{
			if ( this.settings == null )
				return;

			this.isActive = GetIsActive();
			this.horizontalChar = GetHorizontalChar();
			this.verticalChar = GetVerticalChar();
			this.topLeftChar = GetTopLeftChar();
			this.topRightChar = GetTopRightChar();
			this.lineColorName = GetLineColorName();
			this.bottomLeftChar = GetBottomLeftChar();
		}

		/// <summary>
		/// Replaces any previous link, then pushes each stored value into the new settings,
		/// reassigning each field to its own value. These calls are not wrapped in BeginUpdate, so
		/// each changed value repaints the owner separately.
		/// </summary>
		public virtual void Attach ( StyleSettings aSettings )
		{
			this.settings = aSettings;
			
			SetIsActive( this.isActive );
			SetHorizontalChar( this.horizontalChar );
			SetVerticalChar( this.verticalChar );
			SetTopLeftChar( this.topLeftChar );
			SetTopRightChar( this.topRightChar );
			SetLineColorName( this.lineColorName );
			SetBottomLeftChar( this.bottomLeftChar );
		}

		public bool GetIsActive ()
		{
			return this.settings != null ? this.settings.GetIsActive() : this.isActive;
		}

		public void SetIsActive ( bool value )
		{
			this.isActive = value;

			if ( this.settings != null )
				this.settings.SetIsActive( value );
		}

		public char GetHorizontalChar ()
		{
			return this.settings != null ? this.settings.GetHorizontalChar() : this.horizontalChar;
		}

		public void SetHorizontalChar ( char value )
		{
			this.horizontalChar = value;

			if ( this.settings != null )
				this.settings.SetHorizontalChar( value );
		}

		public char GetVerticalChar ()
		{
			return this.settings != null ? this.settings.GetVerticalChar() : this.verticalChar;
		}

		public void SetVerticalChar ( char value )
		{
			this.verticalChar = value;

			if ( this.settings != null )
				this.settings.SetVerticalChar( value );
		}

		public char GetTopLeftChar ()
		{
			return this.settings != null ? this.settings.GetTopLeftChar() : this.topLeftChar;
		}

		public void SetTopLeftChar ( char value )
		{
			this.topLeftChar = value;

			if ( this.settings != null )
				this.settings.SetTopLeftChar( value );
		}

		public char GetTopRightChar ()
		{
			return this.settings != null ? this.settings.GetTopRightChar() : this.topRightChar;
		}

		public void SetTopRightChar ( char value )
		{
			this.topRightChar = value;

			if ( this.settings != null )
				this.settings.SetTopRightChar( value );
		}

		public char GetBottomLeftChar ()
		{
			return this.settings != null ? this.settings.GetBottomLeftChar() : this.bottomLeftChar;
		}

		public void SetBottomLeftChar ( char value )
		{
			this.bottomLeftChar = value;

			if ( this.settings != null )
				this.settings.SetBottomLeftChar( value );
		}

		public string GetLineColorName ()
		{
			// When linked, converts the live Color to text on every call.
			return this.settings != null ? ColorText.ColorToText( this.settings.GetLineColor() ) : this.lineColorName;
		}

		public void SetLineColorName ( string value )
		{
			this.lineColorName = value;

			if ( this.settings != null )
				this.settings.SetLineColor( ColorText.ParseColor( value ) );
		}
	}
}
