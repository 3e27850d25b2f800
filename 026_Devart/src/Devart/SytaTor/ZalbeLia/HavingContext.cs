/*
 * Select column context that, unlike its base, lets aggregate functions through.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public class HavingContext : SelectColumnContext
    {
        public HavingContext(string name) : base(name)
        {
        }

        protected override bool AllowAggregateFunction => true;
    }
}
