/*
 * Code context offering variables, parameters, columns and DML aliases, with DML aliases also
 * passed as its third type set.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class SetVariableContext : CodeContext
    {
        public SetVariableContext(string name) : base(name,
            DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Column | DeclarationType.DmlAlias,
            null, DeclarationType.DmlAlias)
        {
        }
    }
}
