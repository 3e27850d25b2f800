using System.Collections.Generic;
using System.Data;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    /// <summary>
    /// Drops a routine's output-only parameters from the variables offered: they carry no value
    /// into the routine's body until it sets them.
    /// </summary>
    public class OutputVariableFilter : IDeclarationFilter
    {
        public bool IsSingleScopeFilter => true;

        public void Init(IEnumerable<IDeclaration> wholeList)
        {
        }

        public bool IsAllowed(IDeclaration declaration)
        {
            return !(declaration is ParameterDeclaration parameter) || parameter.Direction != ParameterDirection.Output;
        }
    }
}
