/*
 * Reads an XML document that names one framework version and a list of version ranges, then
 * answers whether a given version falls inside any range. Load parses the root's FrameworkVersion
 * element and turns each child of Versions into a range through AddRange, which reads interval
 * brackets to decide whether each end is inclusive. Contains tests a version against the collected
 * ranges using those ends. Ranges pile up across Load calls, because the list is never cleared.
 */
namespace FrameworkVersioning
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;

    internal class FrameworkVersionCatalog
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load(Stream stream)
        {
            XDocument document = XDocument.Load(stream);
            this.FrameworkVersion = Version.Parse(document.Root.Element(XName.Get("FrameworkVersion")).Value);
            foreach (XElement element in document.Root.Element(XName.Get("Versions")).Elements())
            {
                // An entry like "[1.0,2.0)" splits into "[1.0" and "2.0)", and a lone "1.5" gives
                // one bound; an entry with zero or more than two parts is skipped without error.
                string[] bounds = element.Value.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (bounds.Length == 1)
                {
                    this.AddRange(bounds[0], bounds[0]);
                }
                else if (bounds.Length == 2)
                {
                    this.AddRange(bounds[0], bounds[1]);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(Version frameworkVersion)
        {
            // Checks the ranges in list order and stops at the first match. Equality with an end
            // is settled by that end's inclusiveness alone, before the strict in-between test. For
            // [1.0,2.0), version 2.0 hits the upper end and gives false, while 1.5 gives -1 and 1
            // and so true.
            return this.ranges.Exists((Predicate<VersionRange>) ((range) => {
           // Version.CompareTo ranks a missing component below zero, so 1.0 compares lower than
           // 1.0.0 and does not hit a bound written as 1.0.0.
           var version = range.LowerVersion().CompareTo(frameworkVersion);
           if (version == 0) {
               return range.LowerInclusive();
           }

           var version2 = range.UpperVersion().CompareTo(frameworkVersion);
           if (version2 == 0) {
               return range.UpperInclusive();
           }

           return version < 0 && version2 > 0;
          }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrameworkVersionCatalog()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddRange(string min, string max)
        {
            bool minIncluded = false;
            bool maxIncluded = false;
            // A one-bound entry is an exact version: both ends are inclusive and any brackets are
            // stripped, so "(1.5)" still matches 1.5.
            if (min == max)
            {
                minIncluded = maxIncluded = true;
                min = max = min.Trim(new char[] { '[', '(', ')', ']' });
            }
            else
            {
                // With two bounds, only '[' at the start of min and ']' at the end of max make
                // that end inclusive; '(' or ')' or no bracket at all means exclusive.
                minIncluded = min[0] == '[';
                maxIncluded = max[max.Length - 1] == ']';
                min = min.TrimStart(new char[] { '[', '(' });
                max = max.TrimEnd(new char[] { ')', ']' });
            }
            // new Version throws on text it cannot parse, so one bad entry aborts Load after the
            // earlier ranges were already added.
            Version version = new Version(min);
            Version item = new Version(max);
            this.ranges.Add(new VersionRange(minIncluded, version, maxIncluded, item));
        }

        public Version FrameworkVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.frameworkVersion; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.frameworkVersion = value; }
        }

        private Version frameworkVersion;

        private List<VersionRange> ranges = new List<VersionRange>();

        private class VersionRange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public VersionRange(bool minIncluded, Version version, bool maxIncluded, Version version2)
            {
                this.SetLowerInclusive(minIncluded);
                this.SetLowerVersion(version);
                this.SetUpperInclusive(maxIncluded);
                this.SetUpperVersion(version2);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool LowerInclusive()
            {
                return this.lowerInclusive;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SetLowerInclusive(bool value)
            {
                this.lowerInclusive = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Version LowerVersion()
            {
                return this.lowerVersion;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SetLowerVersion(Version value)
            {
                this.lowerVersion = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool UpperInclusive()
            {
                return this.upperInclusive;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SetUpperInclusive(bool value)
            {
                this.upperInclusive = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Version UpperVersion()
            {
                return this.upperVersion;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SetUpperVersion(Version value)
            {
                this.upperVersion = value;
            }

            private bool lowerInclusive;

            private Version lowerVersion;

            private bool upperInclusive;

            private Version upperVersion;
        }
    }
}
