/*
 * Serves a single text buffer as a script source connection that always reports itself open.
 * GetSource resolves an IDbSource for the buffer from the container and copies the start rule,
 * server information and script state onto it. CreateLocation nests spans under the location given
 * at construction.
 */
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using System;
using System.Collections.Generic;
using Devart.Shell;

namespace UH
{
    internal class TextScriptSourceConnection : IScriptSourceConnection, IScriptLocationFactory
    {
        private readonly IIocContainer container;
        private readonly IScriptLocation location;

        /// <summary>
        /// Wraps raw text in a StringTextBuffer and defers to the buffer constructor.
        /// </summary>
        public TextScriptSourceConnection(IIocContainer container, string text, IScriptLocation location)
            : this(container, new StringTextBuffer(text), location)
        {

        }

        public TextScriptSourceConnection(IIocContainer container, ITextBuffer m_textBuffer, IScriptLocation location)
        {
            this.container=container;
            this.textBuffer=m_textBuffer;
            owners=new Dictionary<DbObjectType, string>();
            this.location = location;
        }

        public ISqlScriptState ScriptState
        {
            get;
            set;
        }

        public StartParseRule StartRule
        {
            get;
            set;
        }

        public bool IsOutdated
        {
            get;
            private set;
        }

        public IDbSource GetSource()
        {
            // The source is cast to ISourceParser, so the resolved type must implement it or the
            // cast throws InvalidCastException. Properties are read at call time, so they must be
            // set before calling.
            var source = container.Resolve<IDbSource>(Buffer);
            source.StartParseRule = StartRule;
            ((ISourceParser)source).ServerInformation = ServerInformation;
            ((ISourceParser)source).ScriptState = ScriptState;

            return source;
        }


        public IServerInformation ServerInformation
        {
            get;
            set;
        }

        public IDbObjectModel InitialServer
        {
            get;
            set;
        }

        public ITextBuffer Buffer
        {
            get
            {
                return textBuffer;
            }
        }

        private readonly ITextBuffer textBuffer;
        private readonly Dictionary<DbObjectType, string> owners;
        public ILocation Location
        {
            get
            {
                return location;
            }
        }
        public virtual bool IsOpened { get { return true; } }
        public virtual void Open()
        {
        }

        /// <summary>
        /// Open does nothing and IsOpened stays true, so closing only clears InitialServer.
        /// </summary>
        public virtual void Close()
        {
            InitialServer = null;
        }

        /// <summary>
        /// Returns the live dictionary, so callers such as FolderScriptSourceConnection fill it in
        /// place.
        /// </summary>
        public Dictionary<DbObjectType, string> DefaultOwners { get { return owners; } }

        public IScriptLocation CreateLocation(TextSpan span)
        {
            return location.CreateNested(span);
        }
    }
}
