/*
 * Holds an internal counter that SomeMethod raises by one.
 */
namespace Obfuscation
{
    public class Mark
    {
        internal int value;
        public void SomeMethod()
        {
            ++value;
        }
    }
}
