/*
 * Wraps a script's text buffer as a connection that is always open and carries the parse settings
 * used to create sources from it. GetSource resolves an IDbSource from the container for the
 * buffer and copies the start rule, server information and script state onto it, so those
 * properties should be set before calling it. CreateLocation ties a text span back to this
 * connection's location.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.SytaTor.ScriptSupport;

namespace vRQE
{
    internal class ScriptSourceConnection : IScriptSourceConnection
    {
        private readonly IIocContainer container;
        private ISqlScriptState scriptState;
        private StartParseRule startRule;
        private bool isOutdated;
        private IServerInformation serverInformation;
        private IDbObjectModel initialServer;
        private readonly ITextBuffer textBuffer;

        /// <summary>
        /// Convenience overload that wraps plain text in a StringTextBuffer.
        /// </summary>
        public ScriptSourceConnection(IIocContainer container, string text, ILocation location) : this(container, new StringTextBuffer(text), location)
        {
            
        }
        
        public ScriptSourceConnection(IIocContainer container, ITextBuffer textBuffer, ILocation location)
        {
            this.container = container;
            this.textBuffer = textBuffer;
            // Default owners start empty, and callers fill them through DefaultOwners, which
            // returns this same dictionary instance.
            this.defaultOwners = new Dictionary<DbObjectType, string>();
            this.location = location;
        }

        public ISqlScriptState ScriptState
        {
            get { return scriptState; }
            set { scriptState = value;  }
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

        public IDbSource GetSource()
        {
            // The resolved source must also implement ISourceParser, otherwise the casts below
            // throw InvalidCastException.
            var source = this.container.Resolve<IDbSource>(GetTextBuffer());
            source.StartParseRule = this.StartRule;
            ((ISourceParser) source).ServerInformation = this.ServerInformation;
            ((ISourceParser) source).ScriptState = this.ScriptState;
            return source;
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

        private readonly ILocation location;

        public ILocation Location => this.location;

        /// <summary>
        /// No real connection is held, so it reports open and Open does nothing, and these members
        /// are virtual so subclasses can override them.
        /// </summary>
        public virtual bool IsOpened => true;

        public virtual void Open()
        {
            
        }

        public virtual void Close()
        {
            // Closing only forgets the initial server, while the buffer, settings and default
            // owners stay.
            InitialServer = null;
        }

        private readonly Dictionary<DbObjectType, string> defaultOwners;

        public Dictionary<DbObjectType, string> DefaultOwners => this.defaultOwners;


        public IScriptLocation CreateLocation(TextSpan span)
        {
            // The new location uses this location's moniker, the given span and the container's
            // Id, with this location as its parent.
            return new ScriptLocation(this.Location.Moniker, span, this.container.Id)
            {
                Parent = this.Location
            };
        }
    }
}
