/*
 * Holds one controller's context data: the position, the statement span, the syntax and code
 * contexts, and the host and environment. Every member is a plain read-write property with no
 * validation. ContextProvider fills instances step by step, so any member can still be null or
 * empty while detection is in progress.
 */
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.LanguageService;
using System;
using Devart.SytaTor.ZalbeLia.SyntaxContexts.Enums;

namespace Devart.SytaTor.ZalbeLia
{
	public class EntireContext
	{
		#region Members

		private Point position;
		private TextSpan statementSpan;
		private ISyntaxContext syntaxContext;
		private ICodeContext codeContext;
		private IZalbeLiaWindowHost host;
		private IZalbeLiaEnvironmentDescriptor environment;

		#endregion

		#region Ctor
		
		/// <summary>
		/// Leaves every reference null and the position at (0,0) until a caller sets them.
		/// </summary>
		public EntireContext()
		{
		}

		/// <summary>
		/// Assigns each field from the source, so the copy shares the same syntax context, code
		/// context, host and environment objects. Replacing a property on the copy leaves the
		/// source unchanged.
		/// </summary>
		public EntireContext(EntireContext entireContext)
		{
			this.position = entireContext.position;
			this.statementSpan = entireContext.statementSpan;
			this.syntaxContext = entireContext.syntaxContext;
			this.codeContext = entireContext.codeContext;
			this.host = entireContext.host;
			this.environment = entireContext.environment;
		}

		#endregion
		
		#region Properties

		public IZalbeLiaEnvironmentDescriptor Environment
		{
			get { return this.environment; }
			set { this.environment = value; }
		}
		
		public IZalbeLiaWindowHost Host
		{
			get { return this.host; }
			set { this.host = value; }
		}
		
		public Point Position
		{
			get { return this.position; }
			set { this.position = value; }
		}

		public TextSpan StatementSpan
		{
			get { return statementSpan; }
			set { statementSpan = value; }
		}
		
		public ISyntaxContext SyntaxContext
		{
			get { return this.syntaxContext; }
			set { this.syntaxContext = value; }
		}

		public ICodeContext CodeContext
		{
			get { return this.codeContext; }
			set { this.codeContext = value; }
		}

		#endregion
	}
}
