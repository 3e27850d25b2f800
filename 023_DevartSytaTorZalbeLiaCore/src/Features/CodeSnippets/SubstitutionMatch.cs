/*
 * A value-type pair giving the start position and length of one match of a placeholder.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets
{
    public struct SubstitutionMatch
    {
        public int Position { get; set; }

        public int Length { get; set; }
    }
}
