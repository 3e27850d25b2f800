/*
 * Supplies the semantic model and its document for the current source.
 */
using System.Threading;
using Microsoft.CodeAnalysis;

namespace Devart.LinqInsight.Roslyn
{
    public abstract class RoslynAdapter
    {
        public abstract SemanticModel GetSemanticModel(CancellationToken cancellationToken, out Document document);
    }
}
