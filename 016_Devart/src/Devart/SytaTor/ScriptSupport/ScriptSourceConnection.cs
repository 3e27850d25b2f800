/*
 * Presents a SQL script as an object source connection. The script is either a plain string turned
 * into a language source, or an existing source with an optional script state. The open and close
 * methods do nothing, so the connection always reports itself as open. Subclasses can override
 * them.
 */
using System.Collections.Generic;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ScriptSupport
{
	internal class ScriptSourceConnection : IDbObjectSourceConnection
	{
		public ScriptSourceConnection(IIocContainer container, string script, ILocation location)
			: this(null, location)
		{
			// The source comes from the resolved language; the as-cast gives null if it is not an
			// IDbSource.
			var language = container.ResolveLanguage();
			Source = language.CreateSource() as IDbSource;
			((ICodeSource)Source).TextBuffer = new StringTextBuffer(script);
		}

		public ScriptSourceConnection(IDbSource source, ILocation location, ISqlScriptState scriptState)
			: this(source, location)
		{
			ScriptState = scriptState;
		}

		/// <summary>
		/// Every constructor ends up here, so DefaultOwners always starts as an empty dictionary.
		/// </summary>
		public ScriptSourceConnection(IDbSource source, ILocation location)
		{
			Source = source;
			DefaultOwners = new Dictionary<DbObjectType, string>();
			Location = location;
		}

		public IDbSource Source { get; private set; }
		public ISqlScriptState ScriptState { get; private set; }
		public IDbObjectModel InitialServer { get; set; }
		public ILocation Location { get; protected set; }

		public virtual bool IsOpened
		{
			get { return true; }
		}

		public virtual void Open()
		{
		}

		public virtual void Close()
		{
		}

		public bool IsSameLocation(ILocation location)
		{
			// Compares monikers only; a null argument or a null Location throws
			// NullReferenceException.
			return location.Moniker == this.Location.Moniker;
		}

		public Dictionary<DbObjectType, string> DefaultOwners { get; private set; }
	}
}
