/*
 * Holds thirteen fixed Guid values as static readonly fields, visible only inside this assembly.
 * Each braced literal is parsed once during type initialization, and readonly stops the fields
 * from being reassigned afterwards.
 */
using System;

namespace DesignerConstants
{
	internal static class ShellGuids
	{
        /// <summary>
        /// If any literal in this class failed to parse, the first access to any of its fields
        /// would throw a TypeInitializationException, not just access to that field.
        /// </summary>
        public static readonly Guid ShellGuid1 = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
        public static readonly Guid DataObjectGuid = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
        public static readonly Guid ImageListGuid = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
        public static readonly Guid ShellContextMenuGuid = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
        public static readonly Guid ShellGuid2 = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
        public static readonly Guid ShellGuid3 = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
        public static readonly Guid ShellGuid4 = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
        public static readonly Guid ShellGuid5 = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
        public static readonly Guid ShellGuid6 = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
        public static readonly Guid ShellGuid7 = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
        public static readonly Guid ShellGuid8 = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
        public static readonly Guid RectFormHandlerUIGuid = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
        /// <summary>
        /// As with the other literals, parsing is case-insensitive, so the lowercase hex digits
        /// here yield the same value.
        /// </summary>
        public static readonly Guid ShellGuid9 = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
	}
}
