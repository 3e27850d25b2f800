namespace Devart.SytaTor.QueryProfiler
{
    /// <summary>
    /// The query profiler's string table (Devart.SytaTor.QueryProfiler.QueryProfilerSR.resources), which 005 and 006 read. The table was not shipped: 000_Core/resources holds it with each key answering its own name.
    /// </summary>
    public class QueryProfilerSR
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal QueryProfilerSR()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.QueryProfiler.QueryProfilerSR", typeof(QueryProfilerSR).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string Diagram
        {
            get { return ResourceManager.GetString("Diagram", Culture); }
        }

        public static string TotalCost
        {
            get { return ResourceManager.GetString("TotalCost", Culture); }
        }
    }
}
