/*
 * Builds and parses one request/response exchange in which the status field is used in both
 * directions. Initialize resets it along with the paired dpb and names lists, WriteRequest sends
 * it, and ReadResponse overwrites it with the reply's status to decide the outcome.
 */
namespace Devart.Data.Oracle
{
    internal class AuthRequest : a4
    {
        private ushort status;
        private bool authenticated;
        private string sessionId;
        private bool extended;

        public bool Authenticated
        {
            get { return authenticated; }
        }

        public string SessionId
        {
            get { return sessionId; }
        }

        public bool Extended
        {
            get { return extended; }
            set { extended = value; }
        }

        /// <summary>
        /// Kept index-aligned with dpb; WriteRequest reads names[i] for each dpb[i], so it must
        /// hold at least as many entries.
        /// </summary>
        private System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

        public AuthRequest(a5 owner) : base(owner)
        {
        }

        protected override void ClearPayload()
        {
        }

        protected override int GetPayloadLength()
        {
            // Twenty bytes are fixed, plus 9 bytes and the name's character count for each name
            // when extended, so one six-character name gives 35.
            var size = 20;
            if (extended)
            {
                for (var i = 0; i < names.Count; i++)
                {
                    size = size + 9 + names[i].Length;
                }
            }
            return size;
        }

        public override int Initialize()
        {
            var result = base.Initialize();
            dpc = 1;
            status = 64767;
            dpb.Clear();
            names.Clear();
            dpb.Add(a5.y[1]);
            names.Add(a5.z[1]);
            return result;
        }

        public override void WriteRequest()
        {
            ushort count = 3;
            if (extended)
            {
                // Two extra items per dpb entry when extended, so one entry gives a count of 5.
                count += (ushort) (dpb.Count*2);
            }
            d(count);
            j();
            this.a((ushort) 57569);
            this.b(status);
            if (extended)
            {
                for (var i = 0; i < dpb.Count; i++)
                {
                    this.a(dpb[i]);
                    b(names[i]);
                }
            }
        }

        public override void ReadResponse(int level)
        {
            dpd = k();
            status = m();
            // Only 64255 at a level above 2 succeeds; the same status at level 2 or below falls
            // through to the network error, and levels above 4 read three more values after the
            // session id.
            if (status == 64255 && level > 2)
            {
                e();
                sessionId = h();
                if (level > 4)
                {
                    k();
                    g();
                    g();
                }
                authenticated = true;
                return;
            }
            if (status == 64511)
            {
                authenticated = false;
                return;
            }
            NetProtocol.ThrowNetworkError(-6307);
        }
    }
}
