/*
 * Display data for one parameter of a routine signature: its name, type text and description.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
    public sealed class ParameterViewModel
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string TypeString { get; set; }
    }
}
