/*
 * Pairs a feature name, fixed at construction, with an optional data object that callers can read
 * or replace through Data at any time; the data defaults to null.
 */
using Devart.SytaTor;

namespace Provider
{
    internal class ServerFeature : IServerFeature
    {
        private readonly string name;
        private object data;

        public ServerFeature(string name, object data = null)
        {
            this.name = name;
            Data = data;
        }

        public string Name => name;

        public object Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }
}
