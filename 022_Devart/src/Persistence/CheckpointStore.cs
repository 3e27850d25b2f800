/*
 * Tracks slots, a current revision and settings for a store, remembering which revision was
 * current at the last qualifying save.
 */
namespace Persistence
{
    internal class CheckpointStore : StoreBase
    {
        private int lastSaved;

        public int[] Slots;

        public int CurrentRevision;

        public int Limit;

        public Options Settings;

        public CheckpointStore(int slotCount, Options settings)
        {
            Slots = new int[slotCount];
            Settings = settings;
        }

        public int GetLastSaved()
        {
            return lastSaved;
        }

        public override void Save()
        {
            // lastSaved advances only when this comparison holds; otherwise GetLastSaved keeps
            // returning the earlier value, zero before any such save.
            if (u5314uwSbF > dLkuL9vNle())
            {
                lastSaved = CurrentRevision;
            }
            base.Save();
        }
    }
}
