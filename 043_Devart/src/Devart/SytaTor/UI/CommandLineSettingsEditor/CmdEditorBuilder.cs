/*
 * Builds the model behind the command-line settings editor. The constructor stores the container
 * and calls the abstract InitializeModel, which must set BuilderModel. It then builds a
 * CmdSettingsEditorModel from the subclass's attributes plus three shared defaults. Each attribute
 * comes from GetAttributeModel, which asks the subclass hooks for its input state, value model and
 * dependency checker. It also records the attribute's enabled flag in
 * BuilderModel.AttributesToEnabledStatus.
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
    public abstract class CmdEditorBuilder
    {
        protected abstract void InitializeModel(BaseCommandLineParameters parameters);

        protected abstract IList<CmdAttributeModel> BuildAttributesModel();

        protected abstract bool GetAttributeInputState(string attributeKey);

        protected abstract CmdAttributeValueModel GetAttributeValueModel(string attributeKey);

        protected abstract AttributeDependencyChecker GetAttributeDependencyCheker(string attributeKey);

        /// <summary>
        /// Both calls run before any derived constructor body, so overrides of InitializeModel and
        /// the attribute hooks cannot rely on fields that the derived constructor sets.
        /// BuilderModel must be assigned by InitializeModel, or the next step passes null into the
        /// editor model.
        /// </summary>
        public CmdEditorBuilder(IIocContainer container, BaseCommandLineParameters parameters)
        {
            Container = container;
            InitializeModel(parameters);
            InitializeEditorModel(BuilderModel);
        }

        public IIocContainer Container
        {
            get;
            set;
        }

        public CmdSettingsEditorModel EditorModel
        {
            get;
            protected set;
        }

        public CmdEditorBuilderModel BuilderModel
        {
            get;
            protected set;
        }

        public void InitializeEditorModel(CmdEditorBuilderModel model)
        {
            // C# evaluates arguments left to right, so the subclass attributes are built and
            // registered in AttributesToEnabledStatus before the three defaults.
            EditorModel = new CmdSettingsEditorModel(model, BuildAttributesModel(), BuildDefaultAttributes());
        }

        /// <summary>
        /// Assembles one attribute from the hooks: display name, MainAttributeName, key, enabled
        /// status, input state and the optional flag. isComposite picks CmdCompositeAttributeModel
        /// over the plain model.
        /// </summary>
        protected CmdAttributeModel GetAttributeModel(string attributeKey, CmdAttributeModel parent = null, bool isComposite = false, bool isOptional = true)
        {
            GeneralAttributeProperties generalAttributes;
            if (IsCommadLineAttribute(attributeKey))
            {
                generalAttributes = new GeneralAttributeProperties(GetAttributeName(attributeKey), MainAttributeName,
                    attributeKey, GetAttributeEnabledStatus(attributeKey), GetAttributeInputState(attributeKey), isOptional);
            }
            else
            {
                generalAttributes = new GeneralAttributeProperties(GetAttributeName(attributeKey), MainAttributeName,
                    attributeKey, GetAttributeEnabledStatus(attributeKey), GetAttributeInputState(attributeKey), isOptional);
            }

            var attributeModel = isComposite
              ? new CmdCompositeAttributeModel(generalAttributes, BuilderModel, parent, GetAttributeValueModel(attributeKey))
              : new CmdAttributeModel(generalAttributes, BuilderModel, parent, GetAttributeValueModel(attributeKey));

            attributeModel.GetAttributeDependencyCheker = GetAttributeDependencyCheker(attributeKey);
            // The indexer adds the key or overwrites it, so building the same key twice keeps the
            // later enabled flag instead of throwing.
            BuilderModel.AttributesToEnabledStatus[attributeModel.AttributeKey] = attributeModel.IsEnabled;
            return attributeModel;
        }

        public abstract string MainAttributeName
        {
            get;
        }

        /// <summary>
        /// Unless a subclass overrides this, every attribute, including the three defaults, starts
        /// disabled.
        /// </summary>
        protected virtual bool GetAttributeEnabledStatus(string attributeKey)
        {
            return false;
        }

        /// <summary>
        /// Only the three shared keys get a localized name here. Any other key yields null unless a
        /// subclass override handles it.
        /// </summary>
        protected virtual string GetAttributeName(string attributeKey)
        {
            switch (attributeKey)
            {
                case "EnableEchoOff":
                    return UISR.CmdEditorBuilder_EnableEchoOff;
                case "PowerShell":
                    return UISR.CmdEditorBuilder_PowerShell;
                case "pause":
                    return UISR.CmdEditorBuilder_Pause;
                default:
                    return null;
            }
        }

        private bool IsCommadLineAttribute(string attr)
        {
            if (attr == "EnableEchoOff" || attr == "PowerShell" || attr == "pause")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The shared attributes are built with no parent, as non-composite and optional.
        /// </summary>
        private IList<CmdAttributeModel> BuildDefaultAttributes()
        {
            return new List<CmdAttributeModel>()
            {
                GetAttributeModel("EnableEchoOff"),
                GetAttributeModel("pause"),
                GetAttributeModel("PowerShell")
            };
        }
    }
}
