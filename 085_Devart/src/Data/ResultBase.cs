/*
 * Empty abstract base with only a protected parameterless constructor.
 */
namespace Devart.Data
{
    abstract class ResultBase
    {
        #region Constructors

        protected ResultBase()
        {
        }
        #endregion
    }
}
