/*
 * Select-list expression context whose only forbidden auto-commit character is '='. The same list
 * instance is returned on every read, so a change made by a caller stays in it.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlSelectListExpressionContext : SelectListExpressionContext
	{
		private List<char> forbiddenChars = new List<char> { '=' };

		public override List<char> ForbiddenAutoCommitCharacters
		{
			get
			{
				return forbiddenChars;
			}
		}

		public SqlSelectListExpressionContext(CodeContexts name)
			: base(name)
		{
		}
	}
}
