/*
 * Data produced for a found declaration: its path, name parts, virtual-owner flag and script
 * locations.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Refactoring
{
    public class RefactoringViewModel
    {
        public DeclarationPath Path { get; set; }
        public IList<string> FullName { get; set; }
        public bool IsVirtualOwner { get; set; }
        /// <summary>
        /// When the declaration's span is non-empty, its own location is first.
        /// </summary>
        public List<IScriptLocation> Locations { get; set; }
    }
}
