/*
 * Context that offers variables, parameters, columns and DML aliases, with DML aliases as the only
 * local owners.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public class SetVariableContext: CodeContext
	{
		#region Constructors

		public SetVariableContext(string name)
			: base(name, DeclarationType.Variable | DeclarationType.Parameter |
			DeclarationType.Column | DeclarationType.DmlAlias, null, DeclarationType.DmlAlias)
		{
		}
		#endregion
	}
}
