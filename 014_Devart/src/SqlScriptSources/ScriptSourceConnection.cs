/*
 * Presents an SQL script source as an object-source connection. It can be built from raw text, in
 * which case the language service creates a source and the text becomes its buffer, or from an
 * existing source with optional script state. IsOpened is always true, so callers that open only
 * when not already open never call Open or Close. DefaultOwners starts empty.
 */
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using System.Collections.Generic;

namespace SqlScriptSources {
	internal class ScriptSourceConnection : IDbObjectSourceConnection {
		IDbSource source;

		ISqlScriptState pos;

		public ScriptSourceConnection(IIocContainer container, string text, ILocation location) 
			: this (null as IDbSource, location) {
			// Chains to the two-argument constructor with a null source and then replaces it, so
			// DefaultOwners and Location are set first.
			ILanguageService pls = ServiceManager.GetService<ILanguageService>();
			SetSource(pls.CreateSource() as IDbSource);
			((Devart.Shell.LanguageService.ICodeSource) GetSource()).TextBuffer = new StringTextBuffer(text);
		}

		public ScriptSourceConnection(IDbSource source, ILocation location, ISqlScriptState scriptState)
			: this (source, location) {
			SetScriptState(scriptState);
		}

		public ScriptSourceConnection(IDbSource source, ILocation location) {
			SetSource(source);
			DefaultOwners = new Dictionary<DbObjectType, string>();
			Location = location;
		}

		public IDbSource GetSource() {
			return source;
		}

		protected void SetSource(IDbSource value) {
			source = value;
		}

		public ISqlScriptState GetScriptState() {
			return pos;
		}

		private void SetScriptState(ISqlScriptState value) {
			pos = value;
		}

		public IDbObjectModel InitialServer { get; set; }

		public ILocation Location { get; protected set; }

		public virtual bool IsOpened {
			get { return true; }
		}

		public virtual void Open() { }

		public virtual void Close() { }

		public bool IsSameLocation(ILocation forSearch) {
			// Matches by moniker only; a null forSearch or Location throws NullReferenceException.
			return forSearch.Moniker == Location.Moniker;
		}

		public Dictionary<DbObjectType, string> DefaultOwners { get; private set; }
	}
}
