/*
 * Holds one model during binding, together with the references still to be resolved, a parent
 * model and a bind status. When no reference list is given, a new list built from the model's own
 * references is used.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Repository
{
    public class BinderModelInfo
    {
        public BinderModelInfo(IDbObjectModel model)
            : this(model, null)
        {
        }

        public BinderModelInfo(IDbObjectModel model, IEnumerable<IDbObjectReference> references)
        {
            Model = model;
            SetReferencesToResolve(references);
        }

        public IDbObjectModel Model { get; private set; }

        /// <summary>
        /// Matches by identity with Model.Parent or by the "Parent" description. Returns null when
        /// neither is in the current reference set.
        /// </summary>
        public IDbObjectReference ParentReference => References.FirstOrDefault(r => r == Model.Parent || r.Description == "Parent");

        public IDbObjectModel ParentModel { get; set; }
        public BindStatus Status { get; set; }

        public IEnumerable<IDbObjectReference> References { get; private set; }

        public void SetReferencesToResolve(IEnumerable<IDbObjectReference> references)
        {
            References = references ?? new List<IDbObjectReference>(Model.References);
        }
    }
}
