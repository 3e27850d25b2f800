/*
 * A text marker holds a marker type, a text span and a tooltip, and raises its own span-changed,
 * type-changed and deleted notifications to handlers registered through the Add/Remove methods.
 * The drawing layer is picked from the type given to the constructor. Priority and permission to
 * change the type are delegated to MarkerView. Delete removes nothing by itself; it only notifies
 * the deleted handlers, so whoever subscribed (such as a marker collection) does the actual
 * removal.
 */
using System;
using Devart.Shell;

namespace CodeEditorUi
{
    class TextMarker : Devart.Shell.ITextMarker
    {
        private TextMarkerType markerType;
        /// <summary>
        /// Set once in the constructor from the initial marker type and only read afterwards
        /// through GetLayer.
        /// </summary>
        private readonly MarkerLayer layer;
        private TextSpan textSpan;
        private string toolTip;
        /// <summary>
        /// Each handler field stays null until a handler is added; the matching On* method checks
        /// for null before invoking it.
        /// </summary>
        private TextSpanChangedHandler textSpanChanged;
        private EventHandler markerTypeChanged;
        private EventHandler deleted;

        public TextMarker(TextMarkerType markerType, TextSpan textSpan)
        {
            this.markerType = markerType;
            this.textSpan = textSpan;
            layer = GetLayerFor(markerType);
        }

        public int Priority
        {
            // Computed on every read from the current marker type, so it follows later changes
            // made through MarkerType.
            get { return MarkerView.GetPriority(markerType); }
        }

        public TextMarkerType MarkerType
        {
            get { return markerType; }
            set
            {
                if (markerType != value)
                {
                    // The check runs before assignment, so a refused change throws with the old
                    // type kept and no notification raised.
                    if (MarkerView.CanChangeMarkerType(this))
                    {
                        markerType = value;
                    }
                    else
                    {
                        throw new InvalidOperationException("Cannot change this marker type.");
                    }
                    // Reached only when the new value differs and the change was accepted;
                    // assigning the current type again raises nothing.
                    OnMarkerTypeChanged();
                }
            }
        }

        public TextSpan TextSpan
        {
            get { return textSpan; }
            set
            {
                // The previous span is kept so handlers can compare old and new; the notification
                // fires even when the new span equals the old one.
                TextSpan oldTextSpan = textSpan;
                textSpan = value;
                OnTextSpanChanged(oldTextSpan);
            }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        public void Delete()
        {
            // With no deleted handler attached this call has no effect.
            OnDeleted();
        }

        internal MarkerLayer GetLayer()
        {
            return layer;
        }

        private MarkerLayer GetLayerFor(TextMarkerType type)
        {
            // For example, ExecutionPoint maps to Top, FindResult to Bottom, and any type not
            // listed here, such as Breakpoint, to Middle.
            switch (type)
            {
                case TextMarkerType.ExecutionPoint:
                    return MarkerLayer.Top;
                case TextMarkerType.Highlight:
                case TextMarkerType.FindResult:
                case TextMarkerType.MatchingBrace:
                case TextMarkerType.SymbolReference:
                case TextMarkerType.CodeRegion:
                    return MarkerLayer.Bottom;
                default:
                    return MarkerLayer.Middle;
            }
        }

        private void OnTextSpanChanged(TextSpan oldTextSpan)
        {
            if (textSpanChanged != null)
            {
                textSpanChanged(this, oldTextSpan);
            }
        }

        private void OnDeleted()
        {
            if (deleted != null)
            {
                deleted(this, EventArgs.Empty);
            }
        }

        private void OnMarkerTypeChanged()
        {
            if (markerTypeChanged != null)
            {
                markerTypeChanged(this, EventArgs.Empty);
            }
        }

        public void AddTextSpanChangedHandler(TextSpanChangedHandler handler)
        {
            textSpanChanged += handler;
        }

        public void RemoveTextSpanChangedHandler(TextSpanChangedHandler handler)
        {
            textSpanChanged -= handler;
        }

        public void AddMarkerTypeChangedHandler(EventHandler handler)
        {
            markerTypeChanged += handler;
        }

        public void RemoveMarkerTypeChangedHandler(EventHandler handler)
        {
            markerTypeChanged -= handler;
        }

        public void AddDeletedHandler(EventHandler handler)
        {
            deleted += handler;
        }

        public void RemoveDeletedHandler(EventHandler handler)
        {
            deleted -= handler;
        }

        /// <summary>
        /// Handlers receive the marker itself plus the span it had just before the TextSpan setter
        /// replaced it.
        /// </summary>
        public delegate void TextSpanChangedHandler(TextMarker textMarker, Devart.Shell.TextSpan oldTextSpan);

    }
}
