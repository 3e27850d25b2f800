/*
 * Turns lines of text into per-character style numbers, using a regex rule set chosen by a scanner
 * state, and lets that rule set be saved, loaded or replaced as XML. ScanSpan finds the next
 * styled span and ScanStyles fills a whole line's style array. Both carry a state from one line to
 * the next and resolve each match through ResolveGroup into a new state and style. BeginUpdate and
 * EndUpdate nest a batch counter, and NotifyIfIdle raises the state-changed event only while that
 * counter is zero. Rule, state and XML changes made inside a batch are therefore reported once,
 * when the last EndUpdate runs.
 */
#pragma warning disable 1591

namespace VelneNo.Syntax
{
	#region Using directives

	using System.Collections;
	using System.ComponentModel;
	using System.IO;
	using System.Xml.Serialization;

	using System;
	using VelneNo.Common;

	#endregion

	[ToolboxItem(false)]
	internal partial class HighlighterBase : Component, SyntaxDefinition, ISerializable
	{
		#region [ Constructor ]

		/// <summary>
		/// Adding this component to the container lets the container dispose it along with its
		/// other members.
		/// </summary>
		public HighlighterBase(IContainer container) : this()
		{
			container.Add(this);
		}

		public HighlighterBase()
		{
			this.InitializeComponent();
			this.styleArgs = new TextEventArgs();
			// CreateRules is virtual and runs inside this constructor, so an override executes
			// before the derived class's own constructor body and cannot rely on fields that body
			// sets.
			this.ruleSet = this.CreateRules();
			VelneNo.Common.CommonInitializer.Initialize();
		}

		#region 'Dispose method'

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
		#endregion

		#region [ Component Designer generated code ]
		private System.ComponentModel.Container components;

		protected virtual Language CreateRules()
		{
			return new Language();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Nesting depth of BeginUpdate calls; state-changed notifications are held while it is
		/// above zero.
		/// </summary>
		private int updateCount;
		private EventHandler stateChanged;
		private Language ruleSet;
		private int currentState;

		/// <summary>
		/// One argument object is reused for every style request, so handlers receive the same
		/// instance each time.
		/// </summary>
		private TextEventArgs styleArgs;

		public int BeginUpdate()
		{
			updateCount++;
			return this.updateCount;
		}

		/// <summary>
		/// Calls must pair with BeginUpdate. Only the call that brings the depth back to exactly
		/// zero raises the event: two begins followed by two ends notify once, on the second end.
		/// </summary>
		public int EndUpdate()
		{
			updateCount--;
			if(updateCount == 0)
				this.OnStateChanged();
			return this.updateCount;
		}

		public void AddStateChanged(VelneNo.Editor.IChangeListener listener)
		{
			// A new delegate is built for the same listener method; RemoveStateChanged can still
			// remove it because delegates with the same target and method compare equal.
			this.stateChanged += new EventHandler(listener.OnDocumentChanged);
		}

		public void RemoveStateChanged(VelneNo.Editor.IChangeListener listener)
		{
			this.stateChanged -= new EventHandler(listener.OnDocumentChanged);
		}

		public void OnStateChanged()
		{
			if(this.stateChanged != null)
				this.stateChanged(this, EventArgs.Empty);
		}

		public int GetUpdateDepth()
		{
			return this.updateCount;
		}

		private StyleRequestedHandler styleRequested;

		/// <summary>
		/// Walks the groups in order and takes the first successful group that has a Section in
		/// sections. Group 0 succeeds for any successful match, so an entry at key 0 wins over
		/// every other group. style starts at -1 and stays -1 when nothing supplies one, and state
		/// is overwritten only when the section provides a value. When a2o returns an index of 0 or
		/// more for the matched text, the style of that entry replaces the section's style.
		/// </summary>
		private void ResolveGroup(System.Text.RegularExpressions.Match match, string text, Hashtable sections, ref int state, ref int style)
		{
			style = -1;

			Section section = null;
			for(int i = 0; i < match.Groups.Count; i++)
				if(match.Groups[i].Success)
				{
					section = (Section)sections[i];
					if(section != null)
						break;
				}
			
			if(section != null)
			{
				if(section.a2w() != null)
					state = section.a2w().a3e();

				if(section.a2u() != null)
					style = section.a2u().a11();

				int index = section.a2o(text);
				if(index >= 0)
				{
					IEntry entry = section.a2y().a3u(index).a2h();
					if(entry != null)
						style = entry.a11();
				}
			}
		}

		protected void NotifyIfIdle()
		{
			if(this.updateCount == 0)
				this.OnStateChanged();
		}

		protected void OnStyleRequested(string text, ref short[] styles)
		{
			if(this.styleRequested != null)
			{
				this.styleArgs.Text = text;
				this.styleArgs.Colors = styles;
				this.styleRequested(this, this.styleArgs);
			}
		}

		#region 'Parsing methods'

		/// <summary>
		/// Matches the current state's regex at or after start, moves start and length onto the
		/// match, sets style from ResolveGroup and returns the state to use next. Null text returns
		/// the state unchanged, with length later raised to 1.
		/// </summary>
		public virtual int ScanSpan(int state, int line, string text, ref int start, ref int length, ref int style)
		{
			length = 0;
			style = 0;

			if(text == null)
				return state;

			GroupItem rule = (GroupItem)this.ruleSet.GetRule(state);
			System.Text.RegularExpressions.Match match = rule.a3d().Match(text, start);
			if(match.Success)
			{
				start = match.Index;
				length = match.Length;

				int newState = state;
				int nextStyle = 0;

				this.ResolveGroup(match, text.Substring(start, length), rule.c(), ref newState, ref style);

				// While the match is empty or reaches the line end, the loop keeps matching so
				// that state changes from further matches are applied. In the at-end case the
				// reported span and style stay those of the first match. Example: text "ab"
				// matched whole from 0 gives atEnd true and offset 2, so a changed state
				// re-matches from 2 in the new rule.
				bool atEnd = start + match.Length >= text.Length;
				int offset = atEnd ? start + match.Length : start;

				while(match.Length == 0 || atEnd)
				{
					if(state != newState)
					{
						state = newState;
						rule = (GroupItem)this.ruleSet.GetRule(state);
						match = rule.a3d().Match(text, offset);
					}
					else
						match = match.NextMatch();

					if(!match.Success)
						break;

					if(!atEnd)
					{
						start = match.Index;
						length = match.Length;
					}

					this.ResolveGroup(match, string.Empty, rule.c(), ref newState, ref nextStyle);

					if(!atEnd)
						style = nextStyle;
				}

				state = newState;
			}
			// A zero length is raised to 1, so a caller that advances by length always moves
			// forward, even when nothing matched.
			if(length == 0)
				length = 1;

			return state;
		}

		/// <summary>
		/// Writes one style per character into styles, which must hold at least text.Length
		/// entries. Returns the state left at the line end, for use on the next line. Null or empty
		/// text returns the state untouched.
		/// </summary>
		public virtual int ScanStyles(int state, int line, string text, ref short[] styles)
		{
			if(text == null || text == string.Empty)
				return state;

			int textLength = text.Length;
			int index;

			// With no rules, every character gets style 0 and the state passes through unchanged.
			if(this.ruleSet.Rules().Count == 0)
			{
				index = 0;
				while(index < textLength)
				{
					styles[index] = 0;
					index++;
				}
				this.OnStyleRequested(text, ref styles);
				return state;
			}

			GroupItem rule = (GroupItem)this.ruleSet.GetRule(state);
			System.Text.RegularExpressions.Match match = rule.a3d().Match(text);

			int position = 0;
			int newState = state;
			int style = 0;

			while(match.Success)
			{
				// Characters skipped between two matches are cleared to 0.
				if(match.Index > position)
				{
					index = position;
					while(index < match.Index)
					{
						styles[index] = 0;
						index++;
					}
				}
				position = match.Index;
				
				this.ResolveGroup(match, text.Substring(position, match.Length), rule.c(), ref newState, ref style);

				if(match.Length > 0)
				{
					index = position;
					while(index < position + match.Length)
					{
						// Stored styles are shifted up by one so that 0 means unstyled. A
						// ResolveGroup result of -1 becomes 0, and style 2 becomes 3.
						styles[index] = (byte)(style + 1);
						index++;
					}
				}
				position += match.Length;

				// A state change restarts matching at the current position with the new state's
				// regex. Otherwise NextMatch continues with the same regex and steps past
				// zero-length matches itself.
				if(newState != state)
				{
					state = newState;
					rule = (GroupItem)this.ruleSet.GetRule(newState);
					match = rule.a3d().Match(text, position);
				}
				else
					match = match.NextMatch();
			}

			index = position;
			while(index < textLength)
			{
				styles[index] = 0;
				index++;
			}

			// Handlers receive the same filled array through styleArgs.Colors before the method
			// returns.
			this.OnStyleRequested(text, ref styles);

			return state;
		}
		#endregion

		public virtual bool ShouldSerialize()
		{
			return true;
		}

		/// <summary>
		/// Opening or writing errors are passed to ErrorLog.a instead of being thrown, so the
		/// caller gets no failure signal. FileShare.ReadWrite lets other handles open the file
		/// meanwhile, and closing the writer first flushes its buffered XML.
		/// </summary>
		public void SaveFile(string fileName)
		{
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				try
				{
					StreamWriter writer = new StreamWriter(stream);
					try
					{
						this.WriteTo(writer);
					}
					finally
					{
						writer.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.a(ex);
			}
		}

		/// <summary>
		/// Failures are logged, not thrown; when deserialization fails, ReadFrom keeps the previous
		/// rule set.
		/// </summary>
		public void LoadFile(string fileName)
		{
			try
			{
				Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try
				{
					StreamReader reader = new StreamReader(stream);
					try
					{
						this.ReadFrom(reader);
					}
					finally
					{
						reader.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch(Exception ex)
			{
				ErrorLog.a(ex);
			}
		}

		public void WriteTo(TextWriter writer)
		{
			this.WriteXml(writer, this.ruleSet);
		}

		/// <summary>
		/// On a serialization error the writer is flushed so whatever was written reaches its
		/// target, and the error is logged rather than rethrown.
		/// </summary>
		public void WriteXml(TextWriter writer, Language language)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Language));
			try
			{
				serializer.Serialize(writer, language);
			}
			catch(Exception ex)
			{
				writer.Flush();
				ErrorLog.a(ex);
			}
		}

		/// <summary>
		/// ruleSet is assigned only after Deserialize returns, so a failed read leaves the old
		/// rules in place and sends no notification.
		/// </summary>
		public void ReadFrom(TextReader reader)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Language));
			try
			{
				this.ruleSet = (Language)serializer.Deserialize(reader);
				this.NotifyIfIdle();
			}
			catch(Exception ex)
			{
				ErrorLog.a(ex);
			}
		}

		public virtual void Reset()
		{
			this.SetCurrentState(0);
		}

		#region [ Property ]
		/// <summary>
		/// Returns the rule set as XML, or an empty string when writing throws.
		/// </summary>
		public virtual string GetText()
		{
			try
			{
				StringWriter writer = new StringWriter();
				this.WriteTo(writer);
				return writer.ToString();
			}
			catch
			{
				return string.Empty;
			}
		}

		public virtual void SetText(string value)
		{
			try
			{
				StringReader reader = new StringReader(value);
				this.ReadFrom(reader);
			}
			catch
			{
			}
		}

		public virtual IScheme GetRules()
		{
			return this.ruleSet;
		}

		/// <summary>
		/// Copies value through an XML round trip, so the stored rule set is a new object and later
		/// edits to value do not reach it. value must be a Language, or the cast throws.
		/// </summary>
		public virtual void SetRules(IScheme value)
		{
			StringWriter writer = new StringWriter();
			this.WriteXml(writer, (Language)value);
			StringReader reader = new StringReader(writer.ToString());
			this.ReadFrom(reader);
		}

		public virtual Language GetRuleSet()
		{
			return (Language)this.GetRules();
		}

		public virtual void SetRuleSet(Language value)
		{
			this.SetRules(value);
		}

		public int GetCurrentState()
		{
			return this.currentState;
		}

		/// <summary>
		/// Notifies only on an actual change of state, and only outside an update batch.
		/// </summary>
		public void SetCurrentState(int value)
		{
			if(this.currentState != value)
			{
				this.currentState = value;
				this.NotifyIfIdle();
			}
		}

		/// <summary>
		/// Synchronized locks this instance, so handler additions and removals from different
		/// threads do not race on the delegate field.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddStyleRequested(StyleRequestedHandler handler)
		{
			this.styleRequested += handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void RemoveStyleRequested(StyleRequestedHandler handler)
		{
			this.styleRequested -= handler;
		}
		#endregion

		/// <summary>
		/// The memento wraps this highlighter, and RestoreMemento attaches such a memento back to
		/// this highlighter.
		/// </summary>
		public virtual object CreateMemento()
		{
			return new ModelBinder(this);
		}

		public virtual void RestoreMemento(object memento)
		{
			((ModelBinder)memento).Attach(this);
		}
	}

#pragma warning restore 1591
}
