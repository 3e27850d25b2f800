/*
 * Delegate type for building an XmlDocInfo from an XML text reader.
 */
using System.Xml;
using Microsoft.Win32;
using Devart.Shell.Common;
using Devart.Shell.Common.Extensions;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  internal delegate XmlDocInfo LoadXmlDocInfo(XmlTextReader xmlIn);
}
