/*
 * Holds one column's display settings (text, font style, color and visibility) as plain fields
 * with getters and setters. The Reset methods restore the defaults: regular style,
 * EditorDefaults.WindowTextColor and visible. None of the setters validate input or notify anyone
 * of changes.
 */
namespace VelneNo.Editor {
    using Common;
    using System.Drawing;

    internal class StyledItem : IStyledItem {
        private string text;
        private FontStyle style;
        /// <summary>
        /// Must agree with ResetColor, which restores the same default.
        /// </summary>
        private Color color = EditorDefaults.WindowTextColor;
        private bool isVisible = true;

        public virtual void ResetStyle() {
            this.style = FontStyle.Regular;
        }

        public virtual void ResetColor() {
            this.SetColor(EditorDefaults.WindowTextColor);
        }

        public virtual void ResetVisibility() {
            this.SetIsVisible(true);
        }

        public string GetText() {
            return this.text;
        }

        public void SetText(string value) {
            this.text = value;
        }

        public FontStyle GetStyle() {
            return this.style;
        }

        public void SetStyle(FontStyle value) {
            this.style = value;
        }

        public Color GetColor() {
            return this.color;
        }

        public void SetColor(Color value) {
            this.color = value;
        }

        public bool GetIsVisible() {
            return this.isVisible;
        }

        public void SetIsVisible(bool value) {
            this.isVisible = value;
        }
    }
}
