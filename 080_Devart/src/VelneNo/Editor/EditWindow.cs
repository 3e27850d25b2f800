/*
 * Turns a stack of named style spans into styled text events. Each span holds a foreground color,
 * a background color and font-style bits to add or remove. WriteToken layers every span from the
 * bottom up into one style and raises StyleChanged with a shared event-args object. Initialize
 * stores the host, the reader and the user tag, then calls OnBeginParse and ClearStates in that
 * order. MarkdownReader overrides ClearStates to read settings XML from the reader and apply them
 * to the host.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Xml.Serialization;

namespace VelneNo.Editor
{
	internal partial class ReaderBase
	{
		public ReaderBase()
		{
			this.spans = new ArrayList();
			this.curFontStyle = FontStyle.Regular;
			this.eventArgs = new StyleEventArgs();
		}

		/// <summary>
		/// Scans from the top, so only the most recently pushed span with this name is removed;
		/// spans above it stay, and an unknown name does nothing.
		/// </summary>
		protected void RemoveState(string name)
		{
			for (int i = spans.Count - 1; i >= 0; i--)
				if (((StyleState)spans[i]).Name == name)
				{
					spans.RemoveAt(i);
					break;
				}
		}

		protected void PushState(string name)
		{
			StyleState span = new StyleState();
			span.Name = name;
			spans.Add(span);
		}

		/// <summary>
		/// Creates an unnamed base span when the stack is empty, so the setters below always have a
		/// span to change.
		/// </summary>
		protected StyleState CurrentState()
		{
			if (spans.Count == 0)
				spans.Add(new StyleState());
			return (StyleState)spans[spans.Count - 1]; // last item
		}

		/// <summary>
		/// An Empty color means "inherit", so a later span overrides a color only when it sets one.
		/// Example: span 1 adds Bold and span 2 removes Bold; starting from Regular, span 1 gives
		/// Bold and span 2 gives (Bold | 0) &amp; ~Bold = Regular.
		/// </summary>
		protected void ComputeStyle(out Color fgColor, out Color bgColor, out FontStyle fontStyle)
		{
			fgColor = Color.Empty;
			bgColor = Color.Empty;
			fontStyle = this.DefaultFontStyle;
			// span styles are applyed one over the other
			for (int s = 0; s < spans.Count; s++)
			{
				if (((StyleState)spans[s]).ForeColor != Color.Empty)
					fgColor = ((StyleState)spans[s]).ForeColor;
				if (((StyleState)spans[s]).BackColor != Color.Empty)
					bgColor = ((StyleState)spans[s]).BackColor;
				if (((StyleState)spans[s]).HasStyle)
					fontStyle = (fontStyle | ((StyleState)spans[s]).FontStyleToAdd) & ~((StyleState)spans[s]).FontStyleToRemove;
			}
		}

		/// <summary>
		/// Append adds the flags and cancels any pending removal of them, and the other branch does
		/// the reverse, so one span never holds the same flag in both masks.
		/// </summary>
		protected void SetFontStyle(FontStyle style, bool append)
		{
			StyleState span = CurrentState();
			span.HasStyle = true;

			if (append)
			{
				span.FontStyleToRemove &= ~style;
				span.FontStyleToAdd |= style;
			}
			else
			{
				span.FontStyleToAdd &= ~style;
				span.FontStyleToRemove |= style;
			}
		}

		protected void SetForeColor(Color color)
		{
			StyleState span = CurrentState();
			span.ForeColor = color;
		}

		protected void SetBackColor(Color color)
		{
			StyleState span = CurrentState();
			span.BackColor = color;
		}

		protected void WriteToken(string formattedText)
		{
			Color fgColor;
			Color bgColor;
			FontStyle fontStyle;
			ComputeStyle(out fgColor, out bgColor, out fontStyle);
			RaiseStyleChanged(fgColor, bgColor, fontStyle, formattedText);
		}

		protected virtual void OnBeginParse()
		{
		}

		protected virtual void ClearStates()
		{
			spans.Clear();
		}

		/// <summary>
		/// The same StyleEventArgs instance is overwritten on every call, so a handler that keeps
		/// it will see later values.
		/// </summary>
		protected virtual void RaiseStyleChanged(Color fgColor, Color bgColor, FontStyle fontStyle, string formattedText)
		{
			if (this.StyleChanged != null)
			{
				eventArgs.ForeColor = fgColor;
				eventArgs.BackColor = bgColor;
				eventArgs.FontStyle = fontStyle;
				eventArgs.Text = formattedText;
				StyleChanged(this, eventArgs);
			}
		}

		/// <summary>
		/// The tag is stored on the shared event args, so every StyleChanged raised after this
		/// carries it.
		/// </summary>
		public virtual void Initialize(EditorHost2 host, TextReader reader, object userData)
		{
			this.host = host;
			this.reader = reader;
			this.eventArgs.Tag = userData;
			OnBeginParse();
			ClearStates();
		}

		public FontStyle DefaultFontStyle
		{
			get { return curFontStyle; }
			set { curFontStyle = value; }
		}

		public event StyleChangedHandler StyleChanged;

		protected internal class StyleState
		{
			public string Name;
			public FontStyle FontStyleToAdd;
			public FontStyle FontStyleToRemove;
			public Color ForeColor;
			public Color BackColor;
			public bool HasStyle;
		}

		private ArrayList spans;
		private FontStyle curFontStyle;
		protected EditorHost2 host;
		protected TextReader reader;
		protected StyleEventArgs eventArgs;
	}

	internal class StyleEventArgs : EventArgs
	{
		public string Text;

		public Color ForeColor;

		public Color BackColor;

		public FontStyle FontStyle;

		public object Tag;
	}

	internal class MarkdownReader : ReaderBase
	{
		protected override void ClearStates()
		{
			// Deserializes everything the reader holds as SyntaxEditSettings and passes it to the
			// host; any failure, including the cast, is logged and swallowed.
			XmlSerializer ser = new XmlSerializer(typeof(SyntaxEditSettings));
			try
			{
				((SyntaxEditor)(object)host).ApplySettings(ser.Deserialize(reader));
			}
			catch(Exception ex) 
			{
				Common.ErrorLog.Report(ex);
			}
		}
	}

	internal class RtfReader : ReaderBase
	{
		public RtfReader()
		{
		}
	}
}
