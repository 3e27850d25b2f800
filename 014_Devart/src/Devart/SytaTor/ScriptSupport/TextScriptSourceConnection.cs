/*
 * Presents an in-memory script text as a source connection that needs no real opening. Callers set
 * the start rule, server information and script state, and GetSource copies them onto a parser
 * resolved from the container for this text buffer. Close clears only the initial server model.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport
{
	internal class TextScriptSourceConnection : IScriptSourceConnection, IDbObjectSourceConnection
	{
		private readonly IIocContainer container;

		private ISqlScriptState scriptState;

		private StartParseRule startRule;

		private bool isOutdated;

		private IServerInformation serverInformation;

		private IDbObjectModel initialServer;

		private readonly ITextBuffer textBuffer;

		private readonly ILocation location;

		private readonly Dictionary<DbObjectType, string> defaultOwners;

		public ISqlScriptState ScriptState
		{
			get { return scriptState; }
			set { scriptState = value; }
		}

		public StartParseRule StartRule
		{
			get { return startRule; }
			set { startRule = value; }
		}

		public bool IsOutdated
		{
			get { return isOutdated; }
			private set { isOutdated = value; }
		}

		public IServerInformation ServerInformation
		{
			get { return serverInformation; }
			set { serverInformation = value; }
		}

        public IDbObjectModel InitialServer
		{
			get { return initialServer; }
			set { initialServer = value; }
		}

		public ITextBuffer GetTextBuffer()
		{
			return textBuffer;
		}

		public ILocation Location
		{
			get { return location; }
		}

		public virtual bool IsOpened
		{
			get { return true; }
		}

		/// <summary>
		/// Wraps the raw text in a StringTextBuffer and delegates to the buffer constructor.
		/// </summary>
		public TextScriptSourceConnection(IIocContainer container, string text, ILocation location) : this(container, new Devart.SytaTor.Utils.StringTextBuffer(text), location)
		{
		}

		public TextScriptSourceConnection(IIocContainer container, ITextBuffer textBuffer, ILocation location)
		{
			this.container = container;
			this.textBuffer = textBuffer;
			defaultOwners = new Dictionary<DbObjectType, string>();
			this.location = location;
		}

		public virtual void Open()
		{
		}

		public virtual void Close()
		{
			// Start rule, server information and script state survive Close, so GetSource keeps
			// working afterwards.
			InitialServer = null;
		}

		public bool IsSameLocation(ILocation location)
		{
			// Matches on moniker alone; a null argument throws NullReferenceException.
			return location.Moniker == Location.Moniker;
		}

		public IDbSource GetSource()
		{
			// The cast below throws InvalidCastException if the resolved source does not implement
			// ISourceParser.
			var scriptSource = container.Resolve<IDbSource>(GetTextBuffer());
			scriptSource.StartParseRule = StartRule;
            scriptSource.ServerInformation = ServerInformation;
			((ISourceParser)scriptSource).ScriptState = ScriptState;

			return scriptSource;
		}

		public Dictionary<DbObjectType, string> DefaultOwners
		{
			// Empty after construction; the same instance is returned, so callers fill it
			// directly.
			get { return defaultOwners; }
		}
	}
}
