/*
 * Holds five characters, an active flag and a line colour for an owning editor host, each starting
 * at a value from Defaults. Every setter acts only on a real change: it refreshes the
 * one-character string cached for that glyph and asks the owner to repaint. BeginUpdate and
 * EndUpdate keep a nesting count that holds those repaints back, so CopyFrom can apply all values
 * and repaint once. CreateSnapshot and RestoreSnapshot pass state to and from a
 * StyleSettingsSnapshot.
 */
using System.ComponentModel;
using System.Drawing;

namespace VelneNo.Editor
{
    internal class StyleSettings : StyleBase
    {
        private EditorHost2 owner;
        private string verticalString;
        private string horizontalString;
        private string topLeftString;
        private string topRightString;
        private string bottomLeftString;

        /// <summary>
        /// Nesting depth of open BeginUpdate calls. Repaints happen only at zero, so each
        /// BeginUpdate must be paired with exactly one EndUpdate.
        /// </summary>
        private int updateCount;
        private bool active;

        protected void BeginUpdate ()
        {
            ++updateCount;
        }

        protected void EndUpdate ()
        {
            --updateCount;
            // Only the outermost EndUpdate repaints. After two BeginUpdate calls the first
            // EndUpdate leaves 1 and does nothing, and the second reaches 0 and invalidates. It
            // repaints even if no value changed.
            if ( updateCount == 0 )
                Invalidate3 ();
        }

        protected void Invalidate3 ()
        {
            // Skipped while an update is open, or when the instance was built with the
            // parameterless constructor, which leaves owner null.
            if ( updateCount == 0 && owner != null )
                owner.Invalidate();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the cached strings are built from
        /// these default characters.
        /// </summary>
        private char horizontalChar = Defaults.ArrowChar;
        private char verticalChar = Defaults.MiddleDotChar;
        private char topLeftChar = Defaults.ParagraphChar;
        private char topRightChar = Defaults.UnderscoreChar;
        private char bottomLeftChar = Defaults.EllipsisChar;
        private System.Drawing.Color lineColor = Defaults.TypeColor;
        public StyleSettings()
        {
            verticalString = new string( verticalChar, 1 );
            horizontalString = new string( horizontalChar, 1 );
            topLeftString = new string( topLeftChar, 1 );
            this.topRightString = new string( topRightChar, 1 );
            this.bottomLeftString = new string( bottomLeftChar, 1 );
        }

        public StyleSettings( EditorHost2 aOwner ) : this()
        {
            this.owner = aOwner;
        }

        /// <summary>
        /// The Has methods report whether a value differs from its Defaults entry. The Reset
        /// methods set it back through the setter, which repaints only if it changed.
        /// </summary>
        public bool HasLineColor()
        {
            return this.lineColor != Defaults.TypeColor;
        }

        public bool HasHorizontalChar()
        {
            return this.horizontalChar != Defaults.ArrowChar;
        }

        public bool HasVerticalChar()
        {
            return this.verticalChar != Defaults.MiddleDotChar;
        }

        public bool HasTopLeftChar()
        {
            return this.topLeftChar != Defaults.ParagraphChar;
        }

        public bool HasTopRightChar()
        {
            return this.topRightChar != Defaults.UnderscoreChar;
        }

        public bool HasBottomLeftChar()
        {
            return this.bottomLeftChar != Defaults.EllipsisChar;
        }

        /// <summary>
        /// All seven values are set inside one update, so at most one repaint happens, at
        /// EndUpdate. The finally block restores the count even if a call throws; without it, later
        /// repaints would stay held back.
        /// </summary>
        public void CopyFrom ( StyleBase source )
        {
            BeginUpdate ();
            try
            {
                this.SetVerticalChar ( source.GetVerticalChar () );
                this.SetHorizontalChar ( source.GetHorizontalChar () );
                this.SetTopRightChar ( source.GetTopRightChar () );
                this.SetTopLeftChar ( source.GetTopLeftChar () );
                this.SetBottomLeftChar ( source.GetBottomLeftChar () );
                this.SetIsActive ( source.GetIsActive () );
                this.SetLineColor ( source.GetLineColor () );
            }
            finally
            {
                EndUpdate ();
            }
        }

		public virtual void ResetHorizontalChar ()
		{
			this.SetHorizontalChar( Defaults.ArrowChar );
		}

		public virtual void ResetVerticalChar ()
		{
			this.SetVerticalChar( Defaults.MiddleDotChar );
		}

		public virtual void ResetTopLeftChar ()
		{
			this.SetTopLeftChar( Defaults.ParagraphChar );
		}

		public virtual void ResetTopRightChar ()
		{
			this.SetTopRightChar( Defaults.UnderscoreChar );
		}

		public virtual void ResetBottomLeftChar ()
		{
			this.SetBottomLeftChar( Defaults.EllipsisChar );
		}

		public virtual void ResetLineColor ()
		{
			this.SetLineColor( Defaults.TypeColor );
		}

		public virtual void ResetActive ()
		{
			// false is the field's initial value, so this matches a freshly built instance.
			this.SetIsActive( false );
		}

        public bool GetIsActive()
        {
            return this.active;
        }

        public void SetIsActive( bool value )
        {
            if ( this.active != value )
            {
                this.active = value;
                Invalidate3();
            }
        }

        public char GetHorizontalChar()
        {
            return this.horizontalChar;
        }

        /// <summary>
        /// Setting the same character again skips both the string rebuild and the repaint. The
        /// other char setters follow the same pattern.
        /// </summary>
        public void SetHorizontalChar( char value )
        {
            if ( this.horizontalChar != value )
            {
                this.horizontalChar = value;
                this.horizontalString = new string( this.horizontalChar, 1 );
                Invalidate3();
            }
        }

        public char GetVerticalChar()
        {
            return this.verticalChar;
        }

        public void SetVerticalChar( char value )
        {
            if ( this.verticalChar != value )
            {
                this.verticalChar = value;
                this.verticalString = new string( this.verticalChar, 1 );
                Invalidate3();
            }
        }

        public char GetTopLeftChar()
        {
            return this.topLeftChar;
        }

        public void SetTopLeftChar( char value )
        {
            if ( this.topLeftChar != value )
            {
                this.topLeftChar = value;
                this.topLeftString = new string( this.topLeftChar, 1 );
                Invalidate3();
            }
        }

        public char GetTopRightChar()
        {
            return this.topRightChar;
        }

        public void SetTopRightChar( char value )
        {
            if ( this.topRightChar != value )
            {
                this.topRightChar = value;
                this.topRightString = new string( this.topRightChar, 1 );
                Invalidate3();
            }
        }

        public char GetBottomLeftChar()
        {
            return this.bottomLeftChar;
        }

        public void SetBottomLeftChar( char value )
        {
            if ( this.bottomLeftChar != value )
            {
                this.bottomLeftChar = value;
                this.bottomLeftString = new string( this.bottomLeftChar, 1 );
                Invalidate3();
            }
        }

        public Color GetLineColor()
        {
            return this.lineColor;
        }

        public void SetLineColor( Color value )
        {
            if ( this.lineColor != value )
            {
                this.lineColor = value;
                Invalidate3();
            }
        }

        /// <summary>
        /// Returns the cached string, so no new string is made per call.
        /// </summary>
        public string GetVerticalString()
        {
            return this.verticalString;
        }

        public string GetHorizontalString()
        {
            return this.horizontalString;
        }

        public string GetTopLeftString()
        {
            return this.topLeftString;
        }

        public string GetTopRightString()
        {
            return this.topRightString;
        }

        public string GetBottomLeftString()
        {
            return this.bottomLeftString;
        }

		/// <summary>
		/// The snapshot is linked to this instance. Its stored fields hold defaults until Capture
		/// copies the current values in.
		/// </summary>
		public object CreateSnapshot ()
		{
			return new StyleSettingsSnapshot( this );
		}

		/// <summary>
		/// Expects an object returned by CreateSnapshot, because the cast throws for anything else.
		/// Attach writes the snapshot's stored values back through the setters.
		/// </summary>
		public void RestoreSnapshot ( object snapshot )
		{
			( ( StyleSettingsSnapshot )snapshot ).Attach( this );
		}
    }
}
