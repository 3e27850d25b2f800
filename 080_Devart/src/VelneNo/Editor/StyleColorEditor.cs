namespace VelneNo.Editor
{
    /// <summary>
    /// Holds the colours, level and style flags of a text style and repaints its owner editor when they change.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(VelneNo.Design.StyleConverter))]
    internal class StyleColorEditor : BorderedDecoration
    {
        private int updateCount;
        private SyntaxEditor owner;

        private System.String text = System.String.Empty;
        private System.Drawing.Color primaryColor = VelneNo.Editor.Defaults.PanelTextColor;
        private System.Drawing.Color secondaryColor = VelneNo.Editor.Defaults.EditBackColor;
        private System.Drawing.Color tertiaryColor = System.Drawing.Color.Empty;
        private System.Int32 level = -1;
        private VelneNo.Editor.DecorationFlags style = VelneNo.Editor.Defaults.DefaultSelectionMode;

        /// <summary>
        /// Initializes a new instance of the <see cref='VelneNo.Editor.StyleColorEditor'/> class.
        /// </summary>
        public StyleColorEditor() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref='VelneNo.Editor.StyleColorEditor'/> class.
        /// </summary>
        public StyleColorEditor(VelneNo.Editor.SyntaxEditor owner)
            : base() {
            this.owner = owner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref='VelneNo.Editor.StyleColorEditor'/> class.
        /// </summary>
        public StyleColorEditor(VelneNo.Editor.SyntaxEditor owner, System.String text, System.Drawing.Color primaryColor, System.Drawing.Color secondaryColor, System.Drawing.Color tertiaryColor, System.Int32 level, VelneNo.Editor.DecorationFlags style)
            : base() {
            this.owner = owner;
            this.text = text;
            this.primaryColor = primaryColor;
            this.secondaryColor = secondaryColor;
            this.tertiaryColor = tertiaryColor;
            this.level = level;
            this.style = style;
        }

        /// <summary>
        /// Increments the lock count.
        /// </summary>
        protected void SuspendUpdate() {
            // Calls nest: two suspends need two resumes before the count returns to zero and a
            // repaint happens.
            this.updateCount++;
        }
        /// <summary>
        /// Decrements the lock count.
        /// </summary>
        protected void ResumeUpdate() {
            this.updateCount--;
            // Reaching zero always repaints, even when no setter changed anything while suspended,
            // so a grouped CopyFrom of identical values still invalidates the owner once.
            if (this.updateCount == 0) this.NotifyChanged();
        }
        /// <summary>
        /// Invalidates the owner editor if the lock count is zero.
        /// </summary>
        protected void NotifyChanged() {
            // A null owner is allowed (parameterless constructor), in which case changes are
            // stored but nothing is repainted.
            if (this.updateCount == 0 && this.owner != null) this.owner.Invalidate();
        }

        /// <summary>
        /// Copies style attributes from another instance.
        /// </summary>
        public void CopyFrom(VelneNo.Editor.BorderedDecoration source)
        {
            // Grouping the six setters means up to five colour, level or style changes produce a
            // single Invalidate from ResumeUpdate instead of one per setter.
            this.SuspendUpdate();
            try {
                this.SetText(source.GetText());
                this.SetPrimaryColor(source.GetPrimaryColor());
                this.SetSecondaryColor(source.GetSecondaryColor());
                this.SetTertiaryColor(source.GetTertiaryColor());
                this.SetLevel(source.GetLevel());
                this.SetStyle(source.GetStyle());
            } finally {
                this.ResumeUpdate();
            }
        }

        /// <summary>
        /// Returns the primary colour, or the secondary one when the style is inverted.
        /// </summary>
        /// <param name='fallback'>Returned when the chosen colour is empty.</param>
        public System.Drawing.Color ResolveColor(System.Drawing.Color fallback) {
            // With Inverse set this returns primaryColor, otherwise secondaryColor;
            // ResolveAlternateColor returns the other one for the same flag state.
            System.Drawing.Color color = (this.style & VelneNo.Editor.DecorationFlags.Inverse) != 0 ? this.primaryColor : this.secondaryColor;
            // Empty is the "not set" marker here, so a style with tertiary or cleared colours
            // falls through to the caller's fallback.
            return (color != System.Drawing.Color.Empty) ? color : fallback;
        }

        /// <summary>
        /// Returns the secondary colour, or the primary one when the style is inverted.
        /// </summary>
        /// <param name='fallback'>Returned when the chosen colour is empty.</param>
        public System.Drawing.Color ResolveAlternateColor(System.Drawing.Color fallback) {
            System.Drawing.Color color = (this.style & VelneNo.Editor.DecorationFlags.Inverse) != 0 ? this.secondaryColor : this.primaryColor;
            return (color != System.Drawing.Color.Empty) ? color : fallback;
        }

        /// <summary>
        /// Resets the secondary colour for this style.
        /// </summary>
        public virtual void ResetSecondaryColor() {
            this.SetSecondaryColor(VelneNo.Editor.Defaults.EditBackColor);
        }
        /// <summary>
        /// Resets the primary colour for this style.
        /// </summary>
        public virtual void ResetPrimaryColor() {
            this.SetPrimaryColor(VelneNo.Editor.Defaults.PanelTextColor);
        }
        /// <summary>
        /// Resets the tertiary colour for this style.
        /// </summary>
        public virtual void ResetTertiaryColor() {
            this.SetTertiaryColor(System.Drawing.Color.Empty);
        }
        /// <summary>
        /// Resets the style flags.
        /// </summary>
        public virtual void ResetStyle() {
            // The reset value is Inverse alone, which is compared against DefaultSelectionMode by
            // HasStyle.
            this.SetStyle(VelneNo.Editor.DecorationFlags.Inverse);
        }
        /// <summary>
        /// Resets the level for this style.
        /// </summary>
        public virtual void ResetLevel() {
            this.SetLevel(-1);
        }

        /// <summary>
        /// These checks compare against the same defaults the field initialisers use, so a freshly
        /// built instance reports false for all four unless the full constructor passed other
        /// values.
        /// </summary>
        public System.Boolean HasPrimaryColor() { return this.primaryColor != VelneNo.Editor.Defaults.PanelTextColor; }
        public System.Boolean HasSecondaryColor() { return this.secondaryColor != VelneNo.Editor.Defaults.EditBackColor; }
        public System.Boolean HasTertiaryColor() { return this.tertiaryColor != System.Drawing.Color.Empty; }
        public System.Boolean HasStyle() { return this.style != VelneNo.Editor.Defaults.DefaultSelectionMode; }

        /// <summary>
        /// Gets the text.
        /// </summary>
        public System.String GetText() { return this.text; }
        /// <summary>
        /// Sets the text.
        /// </summary>
        public void SetText(System.String value)
        {
            // Unlike the other setters, changing the text does not call NotifyChanged and never
            // repaints the owner.
            this.text = value;
        }

        /// <summary>
        /// Gets the primary colour.
        /// </summary>
        public System.Drawing.Color GetPrimaryColor() { return this.primaryColor; }
        /// <summary>
        /// Sets the primary colour.
        /// </summary>
        public void SetPrimaryColor(System.Drawing.Color value)
        {
            // Color equality also compares how the colour was created, so a named colour and an
            // ARGB colour with the same channels count as different and trigger a repaint.
            if (this.primaryColor != value) {
                this.primaryColor = value;
                // While an update is suspended this does nothing; the single repaint comes from
                // ResumeUpdate.
                this.NotifyChanged();
            }
        }

        /// <summary>
        /// Gets the secondary colour.
        /// </summary>
        public System.Drawing.Color GetSecondaryColor() { return this.secondaryColor; }
        /// <summary>
        /// Sets the secondary colour.
        /// </summary>
        public void SetSecondaryColor(System.Drawing.Color value)
        {
            if (this.secondaryColor != value) {
                this.secondaryColor = value;
                this.NotifyChanged();
            }
        }

        /// <summary>
        /// Gets the tertiary colour.
        /// </summary>
        public System.Drawing.Color GetTertiaryColor() { return this.tertiaryColor; }
        /// <summary>
        /// Sets the tertiary colour.
        /// </summary>
        public void SetTertiaryColor(System.Drawing.Color value)
        {
            if (this.tertiaryColor != value) {
                this.tertiaryColor = value;
                this.NotifyChanged();
            }
        }

        /// <summary>
        /// Gets the primary colour as text.
        /// </summary>
        public System.String GetPrimaryColorName() { return VelneNo.Syntax.ColorText.ColorToText(GetPrimaryColor()); }
        /// <summary>
        /// Sets the primary colour from text.
        /// </summary>
        public void SetPrimaryColorName(System.String value) { this.SetPrimaryColor(VelneNo.Syntax.ColorText.ParseColor(value)); }

        /// <summary>
        /// Gets the secondary colour as text.
        /// </summary>
        public System.String GetSecondaryColorName() { return VelneNo.Syntax.ColorText.ColorToText(GetSecondaryColor()); }
        /// <summary>
        /// Sets the secondary colour from text.
        /// </summary>
        public void SetSecondaryColorName(System.String value) { this.SetSecondaryColor(VelneNo.Syntax.ColorText.ParseColor(value)); }

        /// <summary>
        /// Gets the tertiary colour as text.
        /// </summary>
        public System.String GetTertiaryColorName() { return VelneNo.Syntax.ColorText.ColorToText(GetTertiaryColor()); }
        /// <summary>
        /// Sets the tertiary colour from text.
        /// </summary>
        public void SetTertiaryColorName(System.String value) { this.SetTertiaryColor(VelneNo.Syntax.ColorText.ParseColor(value)); }

        /// <summary>
        /// Gets the level.
        /// </summary>
        public System.Int32 GetLevel() { return this.level; }
        /// <summary>
        /// Sets the level.
        /// </summary>
        public void SetLevel(System.Int32 value)
        {
            // Only a real change repaints; setting the current value again is a no-op.
            if (this.level != value) {
                this.level = value;
                this.NotifyChanged();
            }
        }

        /// <summary>
        /// Gets the style flags.
        /// </summary>
        public VelneNo.Editor.DecorationFlags GetStyle() { return this.style; }
        /// <summary>
        /// Sets the style flags.
        /// </summary>
        public void SetStyle(VelneNo.Editor.DecorationFlags value)
        {
            // Flags are compared as a whole value, so adding or removing any single flag counts as
            // a change.
            if (this.style != value) {
                this.style = value;
                this.NotifyChanged();
            }
        }

        /// <summary>
        /// Gets the owner editor control.
        /// </summary>
        public VelneNo.Editor.SyntaxEditor GetOwner() { return this.owner; }
    }
}
