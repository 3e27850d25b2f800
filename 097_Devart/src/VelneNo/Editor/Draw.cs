/*
 * Adapters that expose an editor document's syntax-style, link and highlight settings to callers,
 * plus a snapshot type for saving and restoring style state. Each adapter keeps some values in its
 * own fields (colors, font styles, flags) and forwards the rest to owner.GetDocument(), returning
 * neutral values when there is no owner. Field-backed setters repaint the owning view only when
 * the value actually changes and the related feature is active. Mementos are created from the live
 * adapter and applied back through its public setters, so applying one triggers the same repaint
 * rules as ordinary edits.
 */
using System;

namespace VelneNo.Editor {
    /// <summary>
    /// Colors, font style and Flag live in this object; StartMarker, EndMarker and Mode are read
    /// from and written to the owner's document, so two adapters sharing one document share those
    /// three values.
    /// </summary>
    internal class StyleAdapter : ISyntaxStyle, IStyleSource {
        private bool flag;
        private Document owner;
        private System.Drawing.Color foreColor = EditorConstants.DefaultForeColor;
        private System.Drawing.Color backColor = EditorConstants.DefaultBackColor;
        private System.Drawing.FontStyle fontStyle = EditorConstants.DefaultFontStyle;

        public StyleAdapter(Document owner) {
            this.owner = owner;
        }

        protected void InvalidateHost() {
            // Repaints only when highlighting is active and an owner exists, so changing colors
            // while Mode is None does not invalidate the view; the owner must also be a
            // ViewControl for the cast to succeed.
            if (Mode != HighlightMode.None && owner != null) {
                ((VelneNo.Common.ViewControl)owner).Invalidate();
            }
        }

        protected bool ArraysEqual(char[] first, char[] second) {
            // Lengths are compared first, so the loop can index both arrays up to first.Length;
            // two empty arrays count as equal.
            bool equal = first.Length == second.Length;
            if (equal) {
                for (int i = 0; i < first.Length; i++) {
                    // Stops at the first mismatch, so for the arrays a,b,c and a,x,c the result is
                    // false after two comparisons.
                    equal = first[i] == second[i];
                    if (!equal) {
                        break;
                    }
                }
            }
            return equal;
        }

        /// <summary>
        /// Mode is copied after the colors and font style, so whether those setters repaint depends
        /// on the mode already in place, not on the source's mode.
        /// </summary>
        public void CopyFrom(ISyntaxStyle source) {
            ForeColor = source.ForeColor;
            BackColor = source.BackColor;
            FontStyle = source.FontStyle;
            StartMarker = source.StartMarker;
            EndMarker = source.EndMarker;
            Mode = source.Mode;
            Flag = source.Flag;
        }

        public virtual void ResetMode() {
            Mode = HighlightMode.None;
        }

        public virtual void ResetEndMarker() {
            EndMarker = EditorConstants.DefaultEndMarker;
        }

        public virtual void ResetStartMarker() {
            StartMarker = EditorConstants.DefaultStartMarker;
        }

        public virtual void ResetForeColor() {
            ForeColor = EditorConstants.DefaultForeColor;
        }

        public virtual void ResetBackColor() {
            BackColor = EditorConstants.DefaultBackColor;
        }

        public virtual void ResetFlag() {
            Flag = false;
        }

        public virtual void ResetFontStyle() {
            FontStyle = EditorConstants.DefaultFontStyle;
        }

        /// <summary>
        /// Reports whether the value differs from its default; like the two checks below, it
        /// compares the stored field and not a document value.
        /// </summary>
        public bool HasForeColor() {
            return foreColor != EditorConstants.DefaultForeColor;
        }

        public bool HasBackColor() {
            return backColor != EditorConstants.DefaultBackColor;
        }

        public bool HasFontStyle() {
            return !(fontStyle == EditorConstants.DefaultFontStyle);
        }

        /// <summary>
        /// This and the three methods below return false without an owner and otherwise pass the
        /// ref arguments through to the document, which may update them.
        /// </summary>
        public bool TryGetLocation(ref System.Drawing.Point location) {
            if (owner == null) {
                return false;
            }
            return owner.GetDocument().TryGetLocation(ref location);
        }

        public bool TryGetLocationXY(ref int x, ref int y) {
            if (owner == null) {
                return false;
            }
            return owner.GetDocument().TryGetLocationXY(ref x, ref y);
        }

        public bool TryGetPosition(ref System.Drawing.Point position) {
            if (owner == null) {
                return false;
            }
            return owner.GetDocument().TryGetPosition(ref position);
        }

        public bool TryGetPositionXY(ref int x, ref int y) {
            if (owner == null) {
                return false;
            }
            return owner.GetDocument().TryGetPositionXY(ref x, ref y);
        }

        public void SetRegions(System.Drawing.Rectangle[] regions) {
            if (owner != null) {
                owner.GetDocument().SetRegions(regions);
            }
        }

        public void Redraw() {
            if (owner != null) {
                owner.GetDocument().Redraw();
            }
        }

        public bool HasCustomStartMarker() {
            // True only when the editor reports an empty document and the marker differs element
            // by element from the default; the owner must be a SyntaxEditor for the cast.
            return ((SyntaxEditor)owner).IsDocumentEmpty() && !this.ArraysEqual(StartMarker, EditorConstants.DefaultStartMarker);
        }

        public bool HasCustomEndMarker() {
            return ((SyntaxEditor)owner).IsDocumentEmpty() && !this.ArraysEqual(EndMarker, EditorConstants.DefaultEndMarker);
        }

        /// <summary>
        /// Without an owner the getter yields null and the setter does nothing, so a value assigned
        /// before an owner exists is lost.
        /// </summary>
        public char[] StartMarker {
            get {
                if (owner == null) {
                    return null;
                }
                return owner.GetDocument().StartMarker;
            }
            set {
                if (owner != null) {
                    owner.GetDocument().StartMarker = value;
                }
            }
        }

        public char[] EndMarker {
            get {
                if (owner == null) {
                    return null;
                }
                return owner.GetDocument().EndMarker;
            }
            set {
                if (owner != null) {
                    owner.GetDocument().EndMarker = value;
                }
            }
        }

        /// <summary>
        /// Returns None without an owner, which also keeps InvalidateHost from repainting.
        /// </summary>
        public HighlightMode Mode {
            get {
                if (owner == null) {
                    return HighlightMode.None;
                }
                return owner.GetDocument().Mode;
            }
            set {
                if (owner != null) {
                    owner.GetDocument().Mode = value;
                }
            }
        }

        public System.Drawing.Color ForeColor {
            get {
                return foreColor;
            }
            set {
                // The equality check keeps repeated assignments of the same color from causing
                // extra repaints.
                if (foreColor != value) {
                    foreColor = value;
                    this.InvalidateHost();
                }
            }
        }

        public System.Drawing.Color BackColor {
            get {
                return backColor;
            }
            set {
                if (backColor != value) {
                    backColor = value;
                    this.InvalidateHost();
                }
            }
        }

        public bool Flag {
            get {
                return flag;
            }
            set {
                if (flag != value) {
                    flag = value;
                    this.InvalidateHost();
                }
            }
        }

        public System.Drawing.FontStyle FontStyle {
            get {
                return fontStyle;
            }
            set {
                if (fontStyle != value) {
                    fontStyle = value;
                    this.InvalidateHost();
                }
            }
        }

        /// <summary>
        /// The snapshot is bound to this adapter but does not call Capture, so its stored fields
        /// keep their defaults until Capture or a setter runs.
        /// </summary>
        public object CreateMemento() {
            return new StyleSnapshot(this);
        }

        /// <summary>
        /// The memento must be a StyleSnapshot or the cast throws; Apply rebinds it to this adapter
        /// and pushes its stored fields through the adapter's setters.
        /// </summary>
        public void RestoreMemento(object memento) {
            ((StyleSnapshot)memento).Apply(this);
        }
    }

    /// <summary>
    /// Each property has two modes: while bound to a StyleAdapter it reads live values from it and
    /// writes to both the field and the adapter, and while unbound it uses only its fields.
    /// </summary>
    internal class StyleSnapshot {
        private HighlightMode mode;
        private bool flag;
        private StyleAdapter style;
        private char[] startMarker = EditorConstants.DefaultStartMarker;
        private char[] endMarker = EditorConstants.DefaultEndMarker;
        /// <summary>
        /// Colors are stored as text produced by ColorTextConverter and turned back into Color
        /// values when applied.
        /// </summary>
        private string foreColorName = EditorConstants.DefaultForeColor.Name;
        private string backColorName = string.Empty;
        private System.Drawing.FontStyle fontStyle = EditorConstants.DefaultFontStyle;

        public StyleSnapshot() {
        }

        public StyleSnapshot(StyleAdapter style) : this() {
            this.style = style;
        }

        public virtual void Capture() {
            if (style == null) {
                return;
            }
            // Because style is non-null here, each property getter reads from the adapter, so this
            // copies the adapter's current values into the fields.
            startMarker = this.StartMarker;
            endMarker = this.EndMarker;
            mode = this.Mode;
            foreColorName = this.ForeColorName;
            backColorName = this.BackColorName;
            fontStyle = this.FontStyle;
            flag = this.Flag;
        }

        public virtual void Apply(StyleAdapter style) {
            // Rebinding first makes every setter below write through to the given adapter as well
            // as to the field, so each change repaints under the adapter's own rules.
            this.style = style;
            this.StartMarker = startMarker;
            this.EndMarker = endMarker;
            // Mode is applied before the colors, font style and Flag, so their repaints depend on
            // the restored mode.
            this.Mode = mode;
            this.ForeColorName = foreColorName;
            this.BackColorName = backColorName;
            this.FontStyle = fontStyle;
            this.Flag = flag;
        }

        public char[] StartMarker {
            get {
                if (style == null) {
                    return startMarker;
                }
                return style.StartMarker;
            }
            set {
                startMarker = value;
                if (style != null) {
                    style.StartMarker = value;
                }
            }
        }

        public char[] EndMarker {
            get {
                if (style == null) {
                    return endMarker;
                }
                return style.EndMarker;
            }
            set {
                endMarker = value;
                if (style != null) {
                    style.EndMarker = value;
                }
            }
        }

        public HighlightMode Mode {
            get {
                if (style == null) {
                    return mode;
                }
                return style.Mode;
            }
            set {
                mode = value;
                if (style != null) {
                    style.Mode = value;
                }
            }
        }

        public string ForeColorName {
            get {
                if (style == null) {
                    return foreColorName;
                }
                // Reads the adapter's color and converts it to text, so a bound snapshot always
                // reports the current color, not the stored name.
                return VelneNo.Syntax.ColorTextConverter.ColorToString(style.ForeColor);
            }
            set {
                foreColorName = value;
                if (style != null) {
                    // The text is converted back into a Color before assignment; an unchanged
                    // color causes no repaint in the adapter.
                    style.ForeColor = VelneNo.Syntax.ColorTextConverter.StringToColor(value);
                }
            }
        }

        public string BackColorName {
            get {
                if (style == null) {
                    return backColorName;
                }
                return VelneNo.Syntax.ColorTextConverter.ColorToString(style.BackColor);
            }
            set {
                backColorName = value;
                if (style != null) {
                    style.BackColor = VelneNo.Syntax.ColorTextConverter.StringToColor(value);
                }
            }
        }

        public System.Drawing.FontStyle FontStyle {
            get {
                if (style == null) {
                    return fontStyle;
                }
                return style.FontStyle;
            }
            set {
                fontStyle = value;
                if (style != null) {
                    style.FontStyle = value;
                }
            }
        }

        public bool Flag {
            get {
                if (style == null) {
                    return flag;
                }
                return style.Flag;
            }
            set {
                flag = value;
                if (style != null) {
                    style.Flag = value;
                }
            }
        }
    }

    /// <summary>
    /// Carries a clicked URL and two result fields; no code here reads or writes it.
    /// </summary>
    internal class LinkClickEventArgs : System.EventArgs {
        public string Url;
        public string Handled;
        public bool Confirmed;

        public LinkClickEventArgs() {
        }
    }

    /// <summary>
    /// Link detection reads per-character color data from the document's lines; opening a link
    /// raises LinkClicked and falls back to launching the URI when no subscriber handles it.
    /// </summary>
    internal class LinkHandler : ILinkStyle, ILinkSource {
        /// <summary>
        /// A single argument object is reused for every OpenLink call, with Url and Handled reset
        /// each time.
        /// </summary>
        private UrlJumpEventArgs eventArgs;
        private Document owner;
        private System.Drawing.Color linkColor = EditorConstants.DefaultLinkColor;
        private System.Drawing.FontStyle linkFontStyle = EditorConstants.DefaultLinkFontStyle;
        private bool underlined = true;

        public event UrlJumpEventHandler LinkClicked;

        public LinkHandler() {
            this.eventArgs = new UrlJumpEventArgs("", false);
        }

        public LinkHandler(Document owner) : this() {
            this.owner = owner;
        }

        /// <summary>
        /// Returns whether the character at column on line lineIndex is part of a link and, when
        /// extractText is set, the full run of adjacent link characters around it.
        /// </summary>
        protected internal bool TryGetLinkTextAt(int column, int lineIndex, out string linkText, bool extractText) {
            bool isLink = false;
            linkText = string.Empty;
            if (Enabled) {
                Line line = this.owner.GetLines().GetLine(lineIndex);
                if (line != null) {
                    short[] colorData = line.GetColorData();
                    // A character counts as a link when bit 4 of the high byte of its color entry
                    // is set (0x1000 overall); out-of-range columns yield false rather than an
                    // exception.
                    isLink = column >= 0 && column < colorData.Length && (colorData[column] >> 8 & 16) != 0;
                    if (isLink) {
                        if (extractText) {
                            // The run is widened in both directions while neighbours carry the
                            // link bit. If columns 3 through 7 are flagged and column is 5, start
                            // ends at 3 and end at 7.
                            int start = column;
                            int end = column;
                            while (start > 0 && (colorData[start - 1] >> 8 & 16) != 0) {
                                start--;
                            }
                            while (end < colorData.Length - 1 && (colorData[end + 1] >> 8 & 16) != 0) {
                                end++;
                            }
                            // With start 3 and end 7 the substring length is 7 - 3 + 1 = 5,
                            // covering both ends of the run.
                            linkText = line.GetText().Substring(start, end - start + 1);
                        }
                    }
                }
            }
            return isLink;
        }

        protected internal bool TryGetLinkTextAtPoint(int x, int y, out string linkText, bool extractText) {
            linkText = string.Empty;
            if (Enabled) {
                // ScreenToText maps the point to text coordinates, with X used as the column and Y
                // as the line index.
                System.Drawing.Point position = this.owner.ScreenToText(x, y);
                return this.TryGetLinkTextAt(position.X, position.Y, out linkText, extractText);
            }
            return false;
        }

        public bool FindLink(string text) {
            return this.owner.GetDocument().FindLink(text);
        }

        /// <summary>
        /// Passes false for extractText, so only the link bit is tested and no substring is built.
        /// </summary>
        public bool IsLinkAt(int x, int y) {
            string linkText;
            return this.TryGetLinkTextAtPoint(x, y, out linkText, false);
        }

        public void OpenLink(string url) {
            // Handled is reset before raising the event, so a value left by an earlier call cannot
            // suppress this one.
            this.eventArgs.Url = url;
            this.eventArgs.Handled = false;
            if (this.LinkClicked != null) {
                this.LinkClicked(this, this.eventArgs);
            }
            // Only an unhandled click falls through to launching the link; a subscriber that sets
            // Handled takes over completely.
            if (!this.eventArgs.Handled) {
                Uri uri;
                if (!TryGetLinkUri(url, out uri)) {
                    return;
                }
                try {
                    // Any exception from Process.Start is caught and ignored, so a failed launch
                    // leaves the editor running without reporting an error.
                    System.Diagnostics.Process.Start(uri.AbsoluteUri);
                } catch {
                }
            }
        }

        private static bool TryGetLinkUri(string url, out Uri uri) {
            uri = null;
            if (string.IsNullOrEmpty(url)) {
                return false;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                && !Uri.TryCreate(Uri.UriSchemeHttp + Uri.SchemeDelimiter + url, UriKind.Absolute, out uri)) {
                return false;
            }
            // Only http, https, ftp, mailto, news and nntp are accepted; a text that parses with
            // another scheme, such as file, is refused and not opened.
            return uri.Scheme == Uri.UriSchemeHttp
                || uri.Scheme == Uri.UriSchemeHttps
                || uri.Scheme == Uri.UriSchemeFtp
                || uri.Scheme == Uri.UriSchemeMailto
                || uri.Scheme == Uri.UriSchemeNews
                || uri.Scheme == Uri.UriSchemeNntp;
        }

        /// <summary>
        /// Enabled is copied first, so the color and font style setters repaint according to the
        /// new value; Underlined is not copied.
        /// </summary>
        public void CopyFrom(ILinkStyle source) {
            Enabled = source.Enabled;
            LinkColor = source.LinkColor;
            LinkFontStyle = source.LinkFontStyle;
        }

        public virtual void ResetEnabled() {
            Enabled = false;
        }

        /// <summary>
        /// Underlined defaults to true, and its setter stores the value without repainting.
        /// </summary>
        public virtual void ResetUnderlined() {
            Underlined = true;
        }

        public virtual void ResetLinkColor() {
            LinkColor = EditorConstants.DefaultLinkColor;
        }

        public virtual void ResetLinkFontStyle() {
            LinkFontStyle = EditorConstants.DefaultLinkFontStyle;
        }

        public bool HasLinkColor() {
            return linkColor != EditorConstants.DefaultLinkColor;
        }

        public bool HasLinkFontStyle() {
            return !(linkFontStyle == EditorConstants.DefaultLinkFontStyle);
        }

        /// <summary>
        /// Enabled is held by the owner's document, not by this object, and both accessors call
        /// into the owner with no null check.
        /// </summary>
        public bool Enabled {
            get {
                return this.owner.GetDocument().Enabled;
            }
            set {
                this.owner.GetDocument().Enabled = value;
            }
        }

        public bool Underlined {
            get {
                return underlined;
            }
            set {
                underlined = value;
            }
        }

        public System.Drawing.Color LinkColor {
            get {
                return linkColor;
            }
            set {
                if (linkColor != value) {
                    linkColor = value;
                    // Repaints only while links are enabled; the owner must be a ViewControl for
                    // the cast.
                    if (Enabled) {
                        ((VelneNo.Common.ViewControl)this.owner).Invalidate();
                    }
                }
            }
        }

        public System.Drawing.FontStyle LinkFontStyle {
            get {
                return linkFontStyle;
            }
            set {
                if (linkFontStyle != value) {
                    linkFontStyle = value;
                    if (Enabled) {
                        ((VelneNo.Common.ViewControl)this.owner).Invalidate();
                    }
                }
            }
        }

        public void AddLinkHandler(ISearchHandler handler) {
            this.owner.GetDocument().AddLinkHandler(handler);
        }

        public void RemoveLinkHandler(ISearchHandler handler) {
            this.owner.GetDocument().RemoveLinkHandler(handler);
        }

        public object CreateMemento() {
            return new LinkSnapshot(this);
        }

        /// <summary>
        /// The memento must be a LinkSnapshot or the cast throws.
        /// </summary>
        public void RestoreMemento(object memento) {
            ((LinkSnapshot)memento).Apply(this);
        }
    }

    /// <summary>
    /// HighlightColor is kept locally, while the Highlight switch and the marker listeners belong
    /// to the owner's document.
    /// </summary>
    internal class HighlightAdapter : IHighlightStyle, IHighlightSource {
        private Document owner;
        private System.Drawing.Color highlightColor = EditorConstants.DefaultHighlightColor;

        public HighlightAdapter(Document owner) {
            this.owner = owner;
        }

        /// <summary>
        /// Without an owner every name is allowed; otherwise the document decides.
        /// </summary>
        public bool IsNameAllowed(string name) {
            if (owner == null) {
                return true;
            }
            return owner.GetDocument().IsNameAllowed(name);
        }

        /// <summary>
        /// Highlight is set before the color, so the document's state is updated before the color
        /// setter runs.
        /// </summary>
        public void CopyFrom(IHighlightStyle source) {
            Highlight = source.Highlight;
            HighlightColor = source.HighlightColor;
        }

        public virtual void ResetHighlightColor() {
            HighlightColor = EditorConstants.DefaultHighlightColor;
        }

        public virtual void ResetHighlight() {
            Highlight = false;
        }

        public bool HasHighlightColor() {
            return highlightColor != EditorConstants.DefaultHighlightColor;
        }

        /// <summary>
        /// Returns false without an owner, and assignments are dropped until one exists.
        /// </summary>
        public bool Highlight {
            get {
                if (owner == null) {
                    return false;
                }
                return owner.GetDocument().Highlight;
            }
            set {
                if (owner != null) {
                    owner.GetDocument().Highlight = value;
                }
            }
        }

        public void AddMarkerListener(ICompletionHandler listener) {
            if (owner != null) {
                owner.GetDocument().AddMarkerListener(listener);
            }
        }

        public void RemoveMarkerListener(ICompletionHandler listener) {
            if (owner != null) {
                owner.GetDocument().RemoveMarkerListener(listener);
            }
        }

        public System.Drawing.Color HighlightColor {
            get {
                return highlightColor;
            }
            set {
                if (highlightColor != value) {
                    highlightColor = value;
                    // Highlight is false whenever owner is null, so in effect this repaints
                    // whenever an owner exists, whether or not highlighting is on.
                    if (Highlight || owner != null) {
                        ((VelneNo.Common.ViewControl)owner).Invalidate();
                    }
                }
            }
        }

        public object CreateMemento() {
            return new HighlightSnapshot(this);
        }

        /// <summary>
        /// The memento must be a HighlightSnapshot or the cast throws.
        /// </summary>
        public void RestoreMemento(object memento) {
            ((HighlightSnapshot)memento).Apply(this);
        }
    }
}
