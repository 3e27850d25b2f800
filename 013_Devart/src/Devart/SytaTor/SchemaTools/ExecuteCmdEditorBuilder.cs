/*
 * Sets up the settings editor for the "execute" command line, which has six attribute keys:
 * connection, database, password, encoding, inputfile and zippassword. The builder gets its
 * container and ExecuteCommandLineParameters through the base constructor, and InitializeModel
 * wraps them in an ExecuteCmdEditorModel stored as BuilderModel. Each per-key override then
 * answers one question about a key from that model: its display name, whether it is enabled,
 * whether it takes input, and which value model edits it. Keys not listed fall back to base
 * behaviour or get null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Devart.SytaTor.UI.CommandLineSettingsEditor;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.UI;

namespace Devart.SytaTor.SchemaTools
{
    public class ExecuteCmdEditorBuilder : CmdEditorBuilder
    {
        public ExecuteCmdEditorBuilder(IIocContainer container, ExecuteCommandLineParameters parameters)
            : base(container, parameters)
        {
        }

        public override string MainAttributeName { get { return "execute"; } }

        protected override IList<CmdAttributeModel> BuildAttributesModel()
        {
            // All six keys are built with identical arguments, so they differ only through the
            // per-key overrides below; a key added here also needs a case in each switch, or it
            // gets base defaults and a null value model.
            IList<CmdAttributeModel> result = new List<CmdAttributeModel>
            {
                this.GetAttributeModel("connection", null, false, true),
                this.GetAttributeModel("database", null, false, true),
                this.GetAttributeModel("password", null, false, true),
                this.GetAttributeModel("encoding", null, false, true),
                this.GetAttributeModel("inputfile", null, false, true),
                this.GetAttributeModel("zippassword", null, false, true)
            };
            return result;
        }

        protected override void InitializeModel(BaseCommandLineParameters parameters)
        {
            // The cast throws if the parameters are of another type; the later overrides read
            // BuilderModel.Parameters back and cast it the same way.
            this.BuilderModel = new ExecuteCmdEditorModel(this.Container, (ExecuteCommandLineParameters)parameters);
        }

        protected override bool GetAttributeInputState(string attributeKey)
        {
            // Only inputfile reports true; every other key, known or unknown, reports false.
            if (attributeKey == "inputfile")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override string GetAttributeName(string attributeKey)
        {
            // Known keys take their labels from resource strings, and any other key uses the base
            // label.
            switch (attributeKey)
            {
                case "connection":
                    return ProviderSR.ExecuteCommandLineSettingsEditor_Connection;
                case "database":
                    return ProviderSR.ExecuteCommandLineSettingsEditor_Database;
                case "password":
                    return ProviderSR.ExecuteCommandLineSettingsEditor_Password;
                case "inputfile":
                    return ProviderSR.ExecuteCommandLineSettingsEditor_File;
                case "encoding":
                    return ProviderSR.ExecuteCommandLineSettingsEditor_Encoding;
                case "zippassword":
                    return ProviderSR.ExecuteCommandLineSettingsEditor_ZipPassword;
                default:
                    return base.GetAttributeName(attributeKey);
            }
        }

        protected override bool GetAttributeEnabledStatus(string attributeKey)
        {
            // A key counts as enabled when its parameter already holds a value, so an empty
            // password "" gives false while "x" gives true.
            var param = (ExecuteCommandLineParameters)this.BuilderModel.Parameters;
            switch (attributeKey)
            {
                case "connection":
                    // Casting to object makes this a plain reference null check that skips any ==
                    // operator the connection type may define.
                    return (object)param.Connection != null;
                case "database":
                    return !string.IsNullOrEmpty(param.DatabaseName);
                case "password":
                    return !string.IsNullOrEmpty(param.Password);
                case "inputfile":
                    return !string.IsNullOrEmpty(param.InputFile);
                case "encoding":
                    // Encoding is not a string, so only null is treated as unset here.
                    return param.Encoding != null;
                case "zippassword":
                    return !String.IsNullOrEmpty(param.ZipPassword);
                default:
                    return base.GetAttributeEnabledStatus(attributeKey);
            }
        }

        protected override CmdAttributeValueModel GetAttributeValueModel(string attributeKey)
        {
            // Text keys are edited through a converter bound to one parameter property by an
            // expression, connection and inputfile through a button editor with a dialog, and
            // encoding through a list of choices.
            switch (attributeKey)
            {
                case "connection":
                    return new CmdAttributeButtonEditValueModel(
                        this.BuilderModel,
                        new ConnectionAttributeDialogValueConverter());
                case "database":
                    return new CmdAttributeValueModel(
                        this.BuilderModel,
                        new AttributeValueConverter<ExecuteCommandLineParameters>(p => p.DatabaseName));
                case "password":
                    return new CmdAttributeValueModel(
                        this.BuilderModel,
                        new AttributeValueConverter<ExecuteCommandLineParameters>(p => p.Password));
                case "inputfile":
                    return new CmdAttributeButtonEditValueModel(
                        this.BuilderModel,
                        new OpenFileDialogValueConverter<ExecuteCommandLineParameters>(
                            p => p.InputFile,
                            DbStringsRes.SchemaImportFileFilter));
                case "encoding":
                    return new CmdAttributeEnumerableValueModel(
                        this.BuilderModel,
                        new EncodingAttributeEnumerableValueConverter());
                case "zippassword":
                    return new CmdAttributeValueModel(
                        this.BuilderModel,
                        new AttributeValueConverter<ExecuteCommandLineParameters>(p => p.ZipPassword));
                default:
                    // Unlike the other switches, an unknown key gets no base fallback and yields
                    // null.
                    return null;
            }
        }

        protected override AttributeDependencyChecker GetAttributeDependencyCheker(string attributeKey)
        {
            // No key of this command has a dependency checker.
            return null;
        }
    }
}
