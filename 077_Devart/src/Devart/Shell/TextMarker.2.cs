/*
 * Represents one marker over a span of editor text: it stores its type, span and tooltip, and
 * reports changes through events instead of acting on them. Setting TextSpan or a different
 * MarkerType, or calling Delete, raises TextSpanChanged, MarkerTypeChanged or MarkerDeleting for
 * any subscribers. TextMarkersManager decides the marker's priority and whether its type may
 * change.
 */
using System;
using Devart.Shell;
using Devart;

namespace Devart.Shell
{
	internal class TextMarker : ITextMarker
	{
		private TextMarkerType markerType;

		/// <summary>
		/// Derived only in the constructor from the starting marker type; the MarkerType setter
		/// leaves it as it was.
		/// </summary>
		private VelneNoMarkerType velneNoMarkerType;

		private TextSpan textSpan;

		private string toolTip;

		public TextMarker(TextMarkerType markerType, TextSpan textSpan)
		{
			this.markerType = markerType;
			this.textSpan = textSpan;
			this.velneNoMarkerType = this.GetVelneNoMarkerType(markerType);
		}

		public event TextMarker.TextMarkerPositionChangedEventHandler TextSpanChanged;

		public event EventHandler MarkerTypeChanged;

		public event EventHandler MarkerDeleting;

		public TextSpan TextSpan
		{
			get
			{
				return this.textSpan;
			}
			set
			{
				// The event receives the previous span and fires on every set, even when the new
				// span equals the old one.
				TextSpan oldTextSpan = this.textSpan;
				this.textSpan = value;
				this.OnTextSpanChanged(oldTextSpan);
			}
		}

		public int Priority
		{
			get
			{
				return TextMarkersManager.GetMarkerPriority(this.markerType);
			}
		}

		public TextMarkerType MarkerType
		{
			get
			{
				return this.markerType;
			}
			set
			{
				if (this.markerType == value)
				{
					return;
				}
				// The check runs while the marker still holds its old type, before the new one is
				// stored; a refusal throws and leaves the type unchanged.
				if (!TextMarkersManager.IsModifiableMarkerType(this))
				{
					throw new InvalidOperationException("Cannot change this marker type.");
				}
				this.markerType = value;
				this.OnMarkerTypeChanged();
			}
		}

		public string ToolTip
		{
			get
			{
				return this.toolTip;
			}
			set
			{
				this.toolTip = value;
			}
		}

		public void Delete()
		{
			// Only raises MarkerDeleting; removing the marker is left to subscribers.
			this.OnMarkerDeleting();
		}

		private void OnTextSpanChanged(TextSpan oldTextSpan)
		{
			if (this.TextSpanChanged != null)
			{
				this.TextSpanChanged(this, oldTextSpan);
			}
		}

		private void OnMarkerDeleting()
		{
			if (this.MarkerDeleting != null)
			{
				this.MarkerDeleting(this, EventArgs.Empty);
			}
		}

		internal VelneNoMarkerType VelneNoMarkerType
		{
			get
			{
				return this.velneNoMarkerType;
			}
		}

		private void OnMarkerTypeChanged()
		{
			if (this.MarkerTypeChanged != null)
			{
				this.MarkerTypeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Bookmark maps to Bookmark; Error, Warning, SyntaxError and SpellChecking map to
		/// WaveLine; every other type falls through to LineStyle.
		/// </summary>
		private VelneNoMarkerType GetVelneNoMarkerType(TextMarkerType type)
		{
			switch (type)
			{
			case TextMarkerType.Bookmark:
				return VelneNoMarkerType.Bookmark;
			case TextMarkerType.Error:
			case TextMarkerType.Warning:
			case TextMarkerType.SyntaxError:
			case TextMarkerType.SpellChecking:
				return VelneNoMarkerType.WaveLine;
			}
			return VelneNoMarkerType.LineStyle;
		}

		public delegate void TextMarkerPositionChangedEventHandler(TextMarker textMarker, TextSpan oldTextSpan);
	}
}
