/*
 * Display data for one routine signature in parameter info: its name, type and return strings,
 * description and parameter list.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
    public sealed class FunctionViewModel
    {
        public IList<ParameterViewModel> Parameters { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public string TypeString { get; set; }

        public string ReturnsString { get; set; }
    }
}
