/*
 * Internal class with only an empty public constructor and no state.
 */
namespace ZalbeLiaInternal
{
    internal class EmptyComponent
    {
        #region Constructors & Destructors

        public EmptyComponent()
        {
        }

        #endregion
    }
}
