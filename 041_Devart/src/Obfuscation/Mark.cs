/*
 * Increments an internal counter by one on each call to SomeMethod.
 */
namespace Obfuscation
{
    public class Mark
    {
        public void SomeMethod()
        {
            this.counter = this.counter + 1;
        }

        internal int counter;
    }
}
