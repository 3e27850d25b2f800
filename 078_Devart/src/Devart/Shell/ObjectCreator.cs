/*
 * Declares a parameterless delegate type whose call returns an object.
 */
namespace Devart.Shell
{
    public delegate object ObjectCreator();
}
