/*
 * Holds the field to select, which SelectFieldCommandHandler reads to build its operation; the
 * reference is readonly after construction.
 */
using Devart.Diagram;
using Devart.SytaTor.QueryBuilder;

namespace Ghlo
{
    internal class SelectFieldCommand : Command
    {
        private readonly IFieldModel fieldModel;

        public SelectFieldCommand(IFieldModel fieldModel)
        {
            this.fieldModel = fieldModel;
        }

        public IFieldModel GetFieldModel()
        {
            return fieldModel;
        }
    }
}
