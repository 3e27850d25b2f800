/*
 * Opens XML-family files (xml, xsl, xsd, xslt) as UTF-8 text documents with syntax highlighting,
 * and offers an XML file in the new-file dialog. The factory switches to a plain TextDocument
 * without highlighting when an existing file exceeds the size threshold of 50 as measured by
 * FileUtils.GetFileLength, and adds a warning to the error list. For .xml files, the verifier
 * first asks the user whether to open such a file at all.
 */
using System;
using System.IO;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
    internal class XmlDocument : TextDocument
    {
        public XmlDocument(string moniker, IDocumentData data)
            : base(moniker, data)
        {
            ImageId = 37;
            // A freshly constructed document starts unmodified; IsNew is true when nothing exists
            // at the moniker path yet.
            SetModified(false);
            IsNew = !File.Exists(moniker);
        }

        protected override TextEditorType EditorType => TextEditorType.TextSyntaxHighlight;

        protected override System.Text.Encoding DefaultEncoding => System.Text.Encoding.UTF8;

        public override string[] GetFormatList()
        {
            // Puts the XML filter ahead of the base formats so that it is listed first.
            var tmps = new System.Collections.Generic.List<string> { GlossaryRes.XmlFileFilter };
            tmps.AddRange(base.GetFormatList());
            return tmps.ToArray();
        }

        public override IDocumentViewControl CreateViewControl(IDocumentView view)
        {
            var ctl = base.CreateViewControl(view);
            // Only a new document is seeded with the XML declaration line; existing files keep
            // their content.
            if (ctl != null && IsNew)
            {
                ((ITextEditor)ctl).Text = @"<?xml version=""1.0"" encoding=""utf-8""?>" + Environment.NewLine;
            }
            
            return ctl;
        }
    }

    [DocumentFactoryExtension(Order = 1048572,
        Extension = "xml")]
    [DocumentFactoryExtension(Order = 1048573,
        Extension = "xsl")]
    [DocumentFactoryExtension(Order = 1048575,
        Extension = "xsd")]
    [DocumentFactoryExtension(Order = 1048574,
        Extension = "xslt")]
    [DocumentFactoryFilter(Order = 16403,
        Resource = typeof(GlossaryRes), Name = "XmlFileFilter",
        Usage = FilterUsages.General)]
    [NewFileDialogCategory("General",
        Name = "MiscFilesDisplayName",
        Description = "MiscFilesDescription",
        Resource = typeof(ShellSR))]
    [NewFileDialogItem(Resource = typeof (ShellSR), Name = "XmlFileDisplayName",
        Category = "General",
        Description = "XmlFileDescription", IconSmall = "ShellImages.xml_16", IconLarge = "ShellImages.xml_32",
        NamePattern = "XmlFile.xml", Order = 1)]
    [DocumentFactory("15c4c7bf-ee5c-40ce-8420-1cb6ab69e8c7", Feature = "DefaultDocumentExtensions")]
    [System.Runtime.InteropServices.Guid("15c4c7bf-ee5c-40ce-8420-1cb6ab69e8c7")]
    internal class XmlDocumentFactory : IDocumentFactory
    {
        public IDocumentData GetDefaultData()
        {
            return null;
        }

        public Type GetDocumentType(string moniker)
        {
            return typeof(XmlDocument);
        }

        public IDocument CreateDocument(string moniker, IDocumentData data)
        {
            // Same threshold as XmlDocumentFileVerifier. Oversized files become plain TextDocument
            // instances, so XmlDocument's highlighting editor and UTF-8 default do not apply.
            if (File.Exists(moniker) && FileUtils.GetFileLength(moniker) > 50)
            {
                ServiceManager.ErrorList.Add(new Error(null, ErrorCategory.Warning,
                    TextEditorSR.FileOpenWithoutHighlight, moniker, new TextSpan(0, 0, 0, 0)));
                return new TextDocument(moniker, data);
            }
            else
                return new XmlDocument(moniker, data);
        }
    }

    [DocumentFileVerifier(Extension = "xml", Priority = 0)]
    internal sealed class XmlDocumentFileVerifier : IDocumentFileVerifier
    {
        public bool Verify(string filePath)
        {
            if (File.Exists(filePath) && FileUtils.GetFileLength(filePath) > 50)
            {
                var res = ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner,
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.OpenBigXmlFileWarning, filePath),
                    null, new[] {GlossaryRes.OpenButton, GlossaryRes.CancelButton}, 0, 1, MessageIcon.Warning);
                
                // Index 0 is the Open button, so Cancel or any other result rejects the file;
                // small or missing files always pass.
                return res == 0;
            }

            return true;
        }
    }
}
