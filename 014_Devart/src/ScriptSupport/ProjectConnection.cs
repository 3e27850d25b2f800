using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;

namespace ScriptSupport
{
	/// <summary>
	/// Represents opened script container.
	/// </summary>
	class ProjectConnection : IScriptSourceConnection, IDbObjectSourceConnection, IScriptLocationFactory
	{
		readonly IIocContainer container;
		IEnumerator<string> fileEnumerator;
		readonly IScriptLocation location;
		SqlScriptParser parser;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectConnection"/> class.
		/// </summary>
		/// <param name="container">
		/// The <see cref="IIocContainer"/> container.
		/// </param>
		/// <param name="filesList">
		/// List of project's files.
		/// </param>		
		/// <param name="scriptLocation">
		/// The <see cref="IScriptLocation"/> location.
		/// </param>
		public ProjectConnection(IIocContainer container, IEnumerable<string> filesList, IScriptLocation scriptLocation)
		{
			this.container = container;
			Files = filesList;
			location = scriptLocation;
			DefaultOwners = new Dictionary<DbObjectType, string>();
		}

		/// <summary>
		/// Gets the list of project's files.
		/// </summary>
		public IEnumerable<string> Files { get; private set; }
		/// <summary>
		/// Gets or sets a value specifying the still of the <see cref="IScriptParser"/> instance.
		/// </summary>
		public ISqlScriptState ScriptState { get; set; }
		/// <summary>
		/// Gets or sets a value specifying the initial parse rule of the <see cref="IScriptParser"/>.
		/// </summary>
		public StartParseRule StartRule { get; set; }
		/// <summary>
		/// Gets a value indicating whether the source is outdated.
		/// </summary>
		public bool IsOutdated { get; private set; }
		/// <summary>
		/// Gets <see cref="IDbSource"/>.
		/// </summary>
		public IDbSource GetSource()
		{
			return parser?.GetSource();
		}
		/// <summary>
		/// Gets or sets SQL script default owners.
		/// </summary>
		public Dictionary<DbObjectType, string> DefaultOwners { get; private set; }
		/// <summary>
		/// Gets or sets the current <see cref="IDbObjectModel"/> instance.
		/// </summary>
		public IDbObjectModel InitialServer { get; set; }
		/// <summary>
		/// Gets a value indicating whether the <see cref="ProjectConnection"/> instance is opened.
		/// </summary>
		public bool IsOpened { get; private set; }
		/// <summary>
		/// Gets <see cref="ILocation"/>.
		/// </summary>
		public ILocation Location
		{
			get { return parser?.Location; }
		}
		
		public IServerInformation ServerInformation { get; set; }

		/// <summary>
		/// Opens the <see cref="IScriptSourceConnection"/>.
		/// </summary>
		public void Open()
		{
			if (IsOpened)
			{
				// Opening twice is rejected, so a second Open cannot silently restart the file
				// sequence while it is being consumed.
				throw new InvalidOperationException();
			}
			IsOpened = true;
			// The enumerator is taken fresh on each Open, so the files are read again in their
			// current order.
			fileEnumerator = Files.GetEnumerator();
		}
		/// <summary>
		/// Closes the <see cref="IScriptSourceConnection"/>.
		/// </summary>
		public void Close()
		{
			if (!IsOpened)
			{
				throw new InvalidOperationException();
			}
			// The last parser is kept after Close, so GetSource and Location still answer for the
			// last file read.
			fileEnumerator = null;
			IsOpened = false;
		}
		/// <summary>
		/// Moves the <see cref="IScriptSourceConnection"/> to the next source, if is applicable.
		/// </summary>
		public bool NextSource()
		{
			if (!IsOpened)
			{
				throw new InvalidOperationException();
			}
			// NextSource needs Open first; after the last file it returns false and the previous
			// parser stays current.
			if (fileEnumerator.MoveNext())
			{
				// Each file gets its own parser, and the connection settings are copied in at that
				// moment; later changes reach only the files that follow. DefaultOwners is not
				// passed on here.
				parser = new SqlScriptParser(container, fileEnumerator.Current, location)
				{
					InitialServer = InitialServer,
					ScriptState = ScriptState,
					ServerInformation = ServerInformation,
					StartRule = StartRule,
				};
				return true;
			}
			return false;
		}

		public IScriptLocation CreateLocation(TextSpan span)
		{
			// Nested locations come from the location given to the constructor, not from the
			// current parser's location.
			return location.CreateNested(span);
		}
	}
}
