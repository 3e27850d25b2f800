/*
 * A settable holder for one ScopeTarget value, reached through IScope's get and set methods.
 */
namespace VelneNo.Syntax
{
    internal class Scope : IScope
    {
        private ScopeTarget target;
        public ScopeTarget GetTarget()
        {
            return target;
        }

        public void SetTarget(ScopeTarget value)
        {
            target = value;
        }
    }
}
