/*
 * Wires the SQL Server context helper into the member list controller and widens the characters
 * that pass its start check.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerMemberListController : MemberListController
	{
		public SqlServerMemberListController(IIocContainer container, IZalbeLiaWindowHost host,
		                                     IZalbeLiaEnvironmentDescriptor environment,
		                                     IHostManager hostManager, LayoutManager layoutManager) : base (container, host, environment, hostManager, layoutManager)
		{
		}

		protected override MemberListContextHelper CreateContextHelper()
		{
			return new SqlServerMemberListContextHelper(this, NameConverter);
		}

		protected override bool StartCharCheck(char ch)
		{
			// Besides the base characters, ':' and '@' also pass, matching T-SQL '@' variable
			// prefixes and the '::' qualifier handled in SqlServerComplexIdentifierState.
			return base.StartCharCheck(ch) || ch == ':' || ch == '@';
		}
	}
}
