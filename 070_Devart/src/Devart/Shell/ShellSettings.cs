/*
 * Mutable holder of shell-wide options that implements IShellSettings with plain auto-properties,
 * which the constructor seeds with defaults.
 */
using System;

namespace Devart.Shell
{
    public class ShellSettings : IShellSettings
    {
        /// <summary>
        /// By default both handlers are null, the indent size option and the trial check on first
        /// document activation are on, the other flags are off, and the font size is 10.
        /// </summary>
        public ShellSettings()
        {
            EnableDuplicateMonikers = false;
            IndentSizeOption = true;
            CheckTrialOnFirstDocumentActivation = true;
            ForceShowAtTaskBar = false;
            AppDropFilesHandler = null;
            AppAboutFormHandler = null;
            SearchHiddenTextByDefault = false;
            DefaultFontSize = 10f;
            BlockIndentStyleAsDefault = false;
        }

        public bool EnableDuplicateMonikers { get; set; }

        public bool IndentSizeOption { get; set; }

        public bool CheckTrialOnFirstDocumentActivation { get; set; }

        public bool ForceShowAtTaskBar { get; set; }

        public Action<string[]> AppDropFilesHandler { get; set; }

        public Action<IProductInfo> AppAboutFormHandler { get; set; }

        public bool SearchHiddenTextByDefault { get; set; }

        public float DefaultFontSize { get; set; }

        public bool BlockIndentStyleAsDefault { get; set; }
    }
}
