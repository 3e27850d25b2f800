/*
 * Defines a sink that takes ranges of characters from an array, plus a call to end the output.
 */
namespace Writers
{
    internal interface ICharWriter
    {
        void Write(char[] chars, int index, int length);
        void EndWriting();
    }
}
