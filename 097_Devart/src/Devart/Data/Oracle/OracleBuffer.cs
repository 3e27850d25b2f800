/*
 * Defines the shared base for buffers bound to a connection context. Subclasses supply the size,
 * reading, writing and state queries. The base class keeps the owning context and builds a
 * whole-content read on top of the abstract Size and Read.
 */
namespace Devart.Data.Oracle
{
    internal abstract class OracleBuffer
    {
        /// <summary>
        /// Assigned once in the constructor and readonly afterwards, so a buffer stays tied to the
        /// same context for its whole life.
        /// </summary>
        private readonly ConnectionContext2 owner;

        protected OracleBuffer(ConnectionContext2 owner)
        {
            this.owner = owner;
        }

        public abstract int Size();
        /// <summary>
        /// Asks the subclass for Size, then makes an array of exactly that length and fills it with
        /// one Read from position 0 into offset 0. For example, a size of 5 gives a 5-byte array
        /// from Read(0, buffer, 0, 5).
        /// </summary>
        public virtual byte[] ReadAll()
        {
            int size = this.Size();
            // A zero size returns an empty array without calling Read.
            if (size == 0)
            {
                return new byte[0];
            }
            byte[] buffer = new byte[size];
            this.Read(0, buffer, 0, size);
            return buffer;
        }

        public abstract void Flush();
        public abstract bool CanRead();
        public abstract bool IsEncrypted();
        public abstract bool CanWrite();
        public abstract int Read(int position, byte[] buffer, int offset, int count);
        public abstract int Write(int position, byte[] buffer, int offset, int count);
        public abstract void CopyFrom(OracleBuffer source);
        public abstract long ReadInto(OracleBuffer target, int sourceOffset, int targetOffset, int count);
        public abstract long WriteFrom(OracleBuffer source, int sourceOffset, int targetOffset, int count);
        public abstract bool HasData();
        public abstract bool IsOpen();
        public abstract bool IsEndOfData();
        public abstract bool IsCompressed();
        public abstract int Length();
        public abstract short Tag();
        public abstract byte Kind();
        public abstract void Bind(LobWriter writer);
        public abstract void Reset();
        public abstract int Peek(int position, int length);
        public abstract void Advance(int count);
        public abstract bool Matches(OracleBuffer other);
        public abstract void Close();
        public abstract void SetNames(string schemaName, string typeName);
        public abstract void Split(out string schemaName, out string typeName);
        public abstract void Release();
        public abstract string Describe();
        /// <summary>
        /// Returns the context given to the constructor, with no setter to change it.
        /// </summary>
        public ConnectionContext2 Owner()
        {
            return this.owner;
        }
    }
}
