/*
 * Counts calls to SomeMethod in an internal field starting at zero.
 */
namespace Obfuscation
{
    public class Mark
    {
        public void SomeMethod()
        {
            Counter++;
        }
        internal int Counter = 0;
    }
}
