/*
 * Accepts text in character-array chunks, then a call to end writing.
 */
namespace TextOutput
{
    internal interface ITextSink
    {

        void Write(char[] buffer, int index, int count);

        void EndWriting();
    }
}
