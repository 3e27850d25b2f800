namespace Devart.SytaTor.ZalbeLia {
    using System;
    using System.Drawing;
    using Devart.Shell;
    using System.Windows.Forms;
    using Devart.SytaTor;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Snapshot of the completion state for one caret location: caret point, span of the enclosing
    /// statement, syntax and code contexts, and the window host and environment they came from.
    /// </summary>
    public class EntireContext {
		#region fields
		/// <summary>
		/// Line/column point in the host text, not screen pixels.
		/// </summary>
		Point position;
		TextSpan statementSpan;
		ISyntaxContext syntaxContext;
		ICodeContext codeContext;
		IZalbeLiaWindowHost host;
		IZalbeLiaEnvironmentDescriptor environment;
		#endregion

		#region ctor
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EntireContext() {
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EntireContext(EntireContext entireContext) {
			position = entireContext.position;
			statementSpan = entireContext.statementSpan;
			syntaxContext = entireContext.syntaxContext;
			codeContext = entireContext.codeContext;
			host = entireContext.host;
			environment = entireContext.environment;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the environment.
		/// </summary>
		/// <value>The environment.</value>
		public IZalbeLiaEnvironmentDescriptor Environment {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return environment; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { environment = value; }
		}
		
		/// <summary>
		/// Gets or sets the host.
		/// </summary>
		/// <value>The host.</value>
		public IZalbeLiaWindowHost Host {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return host; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { host = value; }
		}
		
		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public Point Position {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return position; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { position = value; }
		}
		
		/// <summary>
		/// Gets or sets the statement span.
		/// </summary>
		/// <value>The statement span.</value>
		public TextSpan StatementSpan {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return statementSpan; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { statementSpan = value; }
		}
		
		/// <summary>
		/// Gets or sets the syntax context.
		/// </summary>
		/// <value>The syntax context.</value>
		public ISyntaxContext SyntaxContext {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return syntaxContext; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { syntaxContext = value; }
		}
		
		/// <summary>
		/// Gets or sets the code context.
		/// </summary>
		/// <value>The code context.</value>
		public ICodeContext CodeContext {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return codeContext; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { codeContext = value; }
		}
		#endregion
	}
//end EntireContext
}
