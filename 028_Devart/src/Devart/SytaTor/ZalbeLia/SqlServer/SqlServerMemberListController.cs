using System;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	/// <summary>
	/// Represents a SQL Packs specific member list controller class.
	/// </summary>
	public class SqlServerMemberListController : MemberListController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.SytaTor.ZalbeLia.SqlServer.SqlServerMemberListController"/> class.
		/// </summary>
		/// <param name="container">An IIoc interface.</param>
		/// <param name="host">An instance of the class that implements the IZalbeLiaWindowHost interface.</param>
		/// <param name="environment">An instance of the class that implements the IZalbeLiaEnvironment interface.</param>
        /// <param name="hostManager">The host manager.</param>
		/// <param name="layoutManager">An instance of the class that implements the ILayoutManager interface.</param>
        public SqlServerMemberListController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
		{
		}

		/// <summary>
		/// Creates the members helper.
		/// </summary>
		protected override MemberListContextHelper CreateContextHelper()
		{
			// Uses the helper that understands "::" so member lists open after it.
			return new MemberListStates.SqlMemberListContextHelper(this, this.NameConverter);
		}

		/// <summary>
		/// Determines whether the specified character starts a member list.
		/// </summary>
		/// <see cref="Char"/>
		/// <param name="ch">The character.</param>
		/// <returns>
		/// <c>true</c> if the specified character starts a member list; otherwise, <c>false</c>.
		/// </returns>
		protected override bool StartCharCheck(char ch)
		{
			// ':' opens lists after "::" and '@' opens them for variables and parameters.
			return base.StartCharCheck(ch) || ch == ':' || ch == '@';
		}
	}
}
