using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using VelneNo.Common;

namespace VelneNo.Editor
{
    /// <summary>
    /// Link settings of an editor.
    /// </summary>
    internal class LinkBehavior : LinkBase,
                       ILink
	{
		#region Variables
		/// <summary>
		/// Arguments passed to the link handlers.
		/// </summary>
        private TextEventArgs eventArgs;
		private EditorHost2 host;
		private Color linkColor = Defaults.NumberColor;
		private FontStyle linkFontStyle = Defaults.UnderlineStyle;
		private bool enabled = true;
		#endregion Variables

		#region Events
        private LinkClickedHandler linkClicked;
		#endregion Events

		#region Construction
		/// <summary>
		/// Creates an empty instance
		/// </summary>
		public LinkBehavior() 
		{
			// One arguments object is reused for every link click, so handlers must not keep it
			// after the call.
			eventArgs = new TextEventArgs("", false);
		}

		/// <summary>
		/// Creates an instance for the specified editor.
		/// The editor is held but not copied.
		/// </summary>
        public LinkBehavior(EditorHost2 tabbedEditControl) : this()
		{
			host = tabbedEditControl;
		}
		#endregion Construction
		
		#region Methods

		/// <summary>
		/// Checks whether the character at the given position of the given line is part
		/// of a link, and optionally returns the text of that link.
		/// </summary>
		protected internal bool TryGetWordAt(int pos, int line, out string delimited, bool returnAnchor)
		{
			bool succeeded = false;
			delimited = string.Empty;
			if (HostEnabled())
			{
				LineContent lineContent = this.host.GetBuffer().GetLine(line);
				if (lineContent != null)
				{
					short[] styles = lineContent.GetStyles();
					// A position is part of a link when bit 16 of the high byte of its style is
					// set; positions outside the line fail.
					succeeded = pos >=0 && pos < styles.Length && (styles[pos] >> 8 & 16) != 0;
					if (succeeded)
					{
						if (returnAnchor)
						{
							int num1 = pos;
							int num2 = pos;
							// The run is widened both ways while neighbours carry the same link
							// bit. For example, a link over columns 4 to 9 queried at 6 yields
							// Substring(4, 6).
							while (num1 > 0 && (styles[num1 - 1] >> 8 & 16) != 0)
								num1--;
							while (num2 < styles.Length - 1 && (styles[num2 + 1] >> 8 & 16) != 0)
								num2++;
							delimited = lineContent.GetText().Substring(num1, num2 - num1 + 1);
						}
					}
				}
			}
			return succeeded;
		}

		/// <summary>
		/// Checks whether there is a link at the specified screen coordinate,
		/// and optionally returns the text of that link.
		/// </summary>
		protected internal bool TryGetWordAtPoint(int x, int y, out string delimited, bool returnAnchor)
		{
			delimited = string.Empty;
			if (HostEnabled())
			{
				// The screen point is converted to a text position, whose X is the column and Y
				// the line.
				Point point = this.host.ScreenToPosition(x, y);
				return TryGetWordAt(point.X, point.Y, out delimited, returnAnchor);
			}
			return false;
		}
		/// <summary>
		/// Returns whether the document knows the specified word.
		/// </summary>
        public bool ContainsText(string service)
		{
			return this.host.GetDocument().IsKnownWord(service);
		}
		/// <summary>
		/// Whether there is a link present at the specified screen coordinate.
		/// </summary>
		public bool HasLinkAt(int x, int y)
		{
			string dummystr;
			return TryGetWordAtPoint(x, y, out dummystr, false);
		}

		/// <summary>
		/// Fires the link event, and if not handled by the user, starts an application
		/// corresponding to the document type.
		/// </summary>
		public void OpenLink(string URL)
		{
            // IsSelected is reset before the handlers run, and a handler sets it to stop the
            // default open.
            eventArgs.Text = URL;
            eventArgs.IsSelected = false;
			if (null != linkClicked)
				linkClicked(this, eventArgs);
            // Only absolute addresses that are neither local files nor UNC paths are started;
            // start failures are swallowed.
            if (!eventArgs.IsSelected && IsAddressLink(URL))
			{
				try
					{
					Process.Start(URL);
					}
				catch (System.Exception)
					{
					// ignore whatever errors
					}
			}
		}

		/// <summary>
		/// Whether the text is an absolute address that does not refer to a local or shared file.
		/// </summary>
		private static bool IsAddressLink(string url)
		{
			Uri uri;
			return Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile && !uri.IsUnc;
		}

		/// <summary>
		/// Replaces the instance with another one.
		/// </summary>
		public void CopyFrom(LinkBase with)
		{
			// Link display follows the document's colorize mode, so this copies that mode rather
			// than the local enabled flag.
			HostEnabled(with.HostEnabled());
			LinkColor(with.LinkColor());
			LinkFontStyle(with.LinkFontStyle());
		}

		public virtual void Disable()
		{
			HostEnabled(false);
		}

		public virtual void ResetEnabled()
		{
			Enabled(true);
		}

		public virtual void ResetLinkColor()
		{
			LinkColor(Defaults.NumberColor);
		}

		public virtual void ResetLinkFontStyle()
		{
			LinkFontStyle(Defaults.UnderlineStyle);
		}

		/// <summary>
		/// True, if LinkColor is different from the default value.
		/// </summary>
		public bool HasLinkColor()
		{
			return linkColor != Defaults.NumberColor;
		}

		/// <summary>
		/// True, if LinkFontStyle is different from the default value.
		/// </summary>
		public bool HasLinkFontStyle()
		{
			return ! (linkFontStyle == Defaults.UnderlineStyle);
		}
		#endregion Methods

		#region Properties
		// Newly created instances belong to an editor
        [System.Runtime.CompilerServices.SpecialName]
        public bool HostEnabled()
		{
			// Requires an attached host; this class does not check for null here.
			return this.host.GetDocument().GetColorizeMode();
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void HostEnabled(bool value)
		{
			this.host.GetDocument().SetColorizeMode(value);
		}

        [System.Runtime.CompilerServices.SpecialName]
        public bool Enabled()
		{
			return enabled;
		}

        [System.Runtime.CompilerServices.SpecialName]
        public void Enabled(bool value)
		{
			enabled = value;
		}
		/// <summary>
		/// Gets the color with which links are displayed
		/// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Color LinkColor()
		{
			return linkColor;
		}
		/// <summary>
		/// Sets the color with which links are displayed
		/// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void LinkColor(Color value)
		{
			if (linkColor != value)
			{
				linkColor = value;
				// A repaint is requested only while colorizing is on.
				if (HostEnabled())
					((PaintSurface) host).Invalidate();
			}
		}

		/// <summary>
		/// Gets the font style with which links are displayed
		/// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public FontStyle LinkFontStyle()
		{
			return linkFontStyle;
		}

		/// <summary>
		/// Sets the font style with which links are displayed
		/// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void LinkFontStyle(FontStyle value)
		{
			if (linkFontStyle != value)
			{
				linkFontStyle = value;
				if (HostEnabled())
					((PaintSurface) host).Invalidate();
			}
		}

		/// <summary>
		/// Adds an event handler for the link event.
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [System.Runtime.CompilerServices.SpecialName]
        public void LinkClicked(LinkClickedHandler value)
		{
			// The add and remove methods are synchronized so concurrent subscribers do not lose
			// each other's handlers.
			linkClicked = (LinkClickedHandler)System.Delegate.Combine(linkClicked, value);
		}
        /// <summary>
        /// Removes an event handler for the link event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [System.Runtime.CompilerServices.SpecialName]
        public void LinkClicked2(LinkClickedHandler value)
        {
            linkClicked = (LinkClickedHandler)System.Delegate.Remove(linkClicked, value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void AddContentObserver(ContentChangedHandler value)
		{
			this.host.GetDocument().AddSourceChangeHandler(value);
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveContentObserver(ContentChangedHandler value)
        {
            this.host.GetDocument().RemoveSourceChangeHandler(value);
		}
		#endregion Properties

        #region Snapshot

        [System.Runtime.CompilerServices.SpecialName]
        public object CreateSnapshot()
        {
            return new FontStyleBinder(this);
        }
        #endregion
        #region Restore
        [System.Runtime.CompilerServices.SpecialName]
        public void RestoreSnapshot(object O)
        {
            ((FontStyleBinder)O).Attach(this);
        }
        #endregion
    
	}
}
