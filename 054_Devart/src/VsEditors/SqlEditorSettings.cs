/*
 * Supplies SQL-editor values to the native editor settings base. Line states 1, 6, 8 and 10 are
 * prohibited, and 2 and 3 are the quoted-identifier and ANSI quoted-identifier line states.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Vs;

namespace VsEditors
{
    internal class SqlEditorSettings : NativeEditorSettings
    {
        private List<int> prohibitedStates = new List<int>()
    {
      1,
      6,
      8,
      10
    };

        protected override List<int> ProhibitedStates => this.prohibitedStates;

        public override int QuotedIdentifierLineState => 2;

        public override int AnsiQuotedIdentifierLineState => 3;
    }
}
