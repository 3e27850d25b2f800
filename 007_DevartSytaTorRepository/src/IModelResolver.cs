/*
 * Declares a resolver's model type and a bool-returning Resolve over BinderModelInfo.
 */
using Devart.SytaTor;

namespace Devart.SytaTor.Repository
{
    public interface IModelResolver
    {
        DbObjectType ModelType { get; }
        bool Resolve(BinderModelInfo modelInfo);
    }
}
