/*
 * Plain holder of five public string fields with no logic.
 */
namespace Devart.Data.Oracle
{
    internal class ConnectParams
    {
        public string Text1;
        public string Text2;
        public string Text3;
        public string Text4;
        public string Text5;
    }
}
