/*
 * Abstract base with no members; only subclasses can create instances.
 */
namespace Devart.Data
{
    internal abstract class DataObjectBase
    {
        protected DataObjectBase()
        {
        }
    }
}
