/*
 * Reads an XML stream into a registry holding one framework version and a list of version ranges,
 * then answers whether a given Version falls inside any of those ranges. LoadFromXml takes the
 * FrameworkVersion element and the children of the Versions element; each child's text is split on
 * commas and handed to AddRange, which turns bracket characters into inclusive or exclusive
 * bounds. IsVersionSupported then checks the stored ranges. Ranges loaded by earlier calls stay in
 * the list, so they build up. A small event-args class that carries a single model object is also
 * declared here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using Devart.SytaTor;

namespace DbObjectEvents
{
    /// <summary>
    /// Holds one IDbObjectModel, set in the constructor and exposed through Test; the setter is
    /// private, so it can't change after construction.
    /// </summary>
    internal class DbObjectModelEventArgs : EventArgs
    {
        public DbObjectModelEventArgs(IDbObjectModel dbObjectModel)
        {
            Test = dbObjectModel;
        }

        private IDbObjectModel dbObjectModel;
        public IDbObjectModel Test 
        { 
            get { return dbObjectModel; } 
            private set { dbObjectModel = value; }
        }
    }
}

namespace FrameworkVersionRanges
{
    internal class FrameworkVersionRegistry
    {
        private Version frameworkVersion;
        public Version FrameworkVersion
        {
            get { return frameworkVersion; }
            private set { frameworkVersion = value; }
        }

        private List<VersionRange> ranges = new List<VersionRange>();

        public void LoadFromXml(Stream stream)
        {
            XDocument document = XDocument.Load(stream);
            FrameworkVersion = Version.Parse(document.Root.Element("FrameworkVersion").Value);
            // A child with one bound becomes a single-version range, and one with two becomes a
            // span. Children with no bounds or more than two are skipped.
            foreach (XElement element in document.Root.Element("Versions").Elements())
            {
                string[] bounds = element.Value.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (bounds.Length == 1)
                {
                    AddRange(bounds[0], bounds[0]);
                }
                else if (bounds.Length == 2)
                {
                    AddRange(bounds[0], bounds[1]);
                }
            }
        }

        public bool IsVersionSupported(Version version)
        {
            // Checks the lower bound before the upper one. For a range [1.0,2.0) and version 2.0,
            // the lower comparison is -1 and the upper is 0, so UpperInclusive (false) decides.
            // For version 1.5 the comparisons are -1 and 1, so the result is true.
            return ranges.Exists(range =>
            {
                int lowerComparison = range.LowerBound.CompareTo(version);
                if (lowerComparison == 0)
                {
                    return range.LowerInclusive;
                }
                int upperComparison = range.UpperBound.CompareTo(version);
                if (upperComparison == 0)
                {
                    return range.UpperInclusive;
                }
                return lowerComparison < 0 && upperComparison > 0;
            });
        }

        private void AddRange(string lower, string upper)
        {
            bool lowerInclusive = false;
            bool upperInclusive = false;
            // A single bound arrives as the same string in both arguments. All bracket characters
            // are stripped, and the range always includes that version, so "(3.5)" still matches
            // 3.5 exactly.
            if (lower == upper)
            {
                lowerInclusive = upperInclusive = true;
                lower = upper = lower.Trim(new char[] { '[', '(', ')', ']' });
            }
            else
            {
                // Only a leading '[' makes the lower bound inclusive and only a trailing ']' makes
                // the upper one inclusive. A bare "1.0,2.0" is therefore exclusive at both ends.
                lowerInclusive = lower[0] == '[';
                upperInclusive = upper[upper.Length - 1] == ']';
                lower = lower.TrimStart(new char[] { '[', '(' });
                upper = upper.TrimEnd(new char[] { ')', ']' });
            }
            // The Version constructor throws if a trimmed bound is not a valid version string,
            // which stops the rest of the load.
            Version lowerBound = new Version(lower);
            Version upperBound = new Version(upper);
            ranges.Add(new VersionRange(lowerInclusive, lowerBound, upperInclusive, upperBound));
        }

        private class VersionRange
        {
            public VersionRange(bool lowerInclusive, Version lowerBound, bool upperInclusive, Version upperBound)
            {
                LowerInclusive = lowerInclusive;
                LowerBound = lowerBound;
                UpperInclusive = upperInclusive;
                UpperBound = upperBound;
            }

            private bool lowerInclusive;
            public bool LowerInclusive
            {
                get { return lowerInclusive; }
                private set { lowerInclusive = value; }
            }

            private Version lowerBound;
            public Version LowerBound
            {
                get { return lowerBound; }
                private set { lowerBound = value; }
            }

            private bool upperInclusive;
            public bool UpperInclusive
            {
                get { return upperInclusive; }
                private set { upperInclusive = value; }
            }

            private Version upperBound;
            public Version UpperBound
            {
                get { return upperBound; }
                private set { upperBound = value; }
            }
        }
    }
}
