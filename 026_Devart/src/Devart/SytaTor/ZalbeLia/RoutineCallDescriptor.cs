/*
 * Describes a routine call found in text: its span, its split name, its overload number and its
 * arguments as written, either positional or named. MapParameters matches these arguments against
 * the routine's declared parameters, fills in names for positional arguments and sets a formatted
 * type for each. IsValid checks that the name split, the overload number is non-negative and no
 * positional argument follows a named one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia {
    public class RoutineCallDescriptor {

        private readonly ISchemaObjectNameConverter nameConverter;

        public RoutineCallDescriptor(ISchemaObjectNameConverter nameConverter, TextSpan span) {
            this.nameConverter = nameConverter;
            TextSpan = span;
            Parameters = new List<ParameterDescriptor>();
        }

        #region Public properties

        public TextSpan TextSpan { get; private set; }
        /// <summary>
        /// Null when the name could not be split.
        /// </summary>
        public List<string> Name { get; private set; }
        /// <summary>
        /// Zero-based, and -1 when the text did not parse.
        /// </summary>
        public int OverloadNumber { get; private set; }
        public string RoutineDefinition { get; set; }
        public int[] Offsets { get; set; }
        public string Body { get; set; }

        public bool IsValid {
            get {
                return (Name != null && Name.Count > 0 && OverloadNumber >= 0 && IsValidParameters());
            }
        }

        public List<ParameterDescriptor> Parameters { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Any exception from the converter leaves Name null, which makes IsValid false.
        /// </summary>
        public void UpdateName(string name) {
            try {
                Name = new List<string>(nameConverter.Split(name, is_quoted: true));
            } catch {
                Name = null;
            }
        }

        public void UpdateOverloadNumber(string numberString) {
            int n;
            // "1" gives 0 and "3" gives 2, while "abc" gives -1; "0" also gives -1, so IsValid
            // rejects it.
            OverloadNumber = int.TryParse(numberString, out n) ? n - 1 : -1;
        }

        public void AddParameter(string name, string value) {
            Parameters.Add(new ParameterDescriptor { Name = name, Value = value });
        }

        public void AddParameter(string name, string value, string type) {
            Parameters.Add(new ParameterDescriptor { Name = name, Value = value, Type = type });
        }

        /// <summary>
        /// Maps parameters with correct names and get's their type
        /// </summary>
        /// <returns>false there's error while parameters mapping</returns>
        public bool MapParameters(IList<IDeclaration> realParams) {
            // restParams tracks declared parameters not yet claimed. A named argument claims the
            // first case-insensitive name match, and positional argument i claims realParams[i].
            // Mapping fails if that index is out of range or the parameter was already claimed.
            // For declared (a, b, c) and the call f(1, c => 3), a and c are claimed and b is left
            // over.
            List<IDeclaration> restParams = new List<IDeclaration>(realParams);
            for (int i = 0; i < Parameters.Count; ++i) {
                var parameterDescriptor = Parameters[i];
                IDeclaration parameter = null;
                if (parameterDescriptor.IsNamed) {
                    parameter = GetParameter(restParams, parameterDescriptor.Name);
                    if (parameter != null)
                        restParams.Remove(parameter);
                    else
                        return false;
                } else {
                    if (i < realParams.Count) {
                        parameter = realParams[i];
                        if (restParams.Remove(parameter)) 
                            parameterDescriptor.Name = parameter.Name;
                        else
                            return false;
                    } else
                        return false;
                }

                parameterDescriptor.Type = ExtractParameterType(parameter);
            }

            // Leftover declared parameters are handed to MapRestParameters, which rejects them
            // here; derived classes can override it to accept them.
            if(restParams.Count > 0)
                return MapRestParameters(realParams, restParams);

            return true;
        }

        protected string ExtractParameterType(IDeclaration parameter) {
            var declarationWithType = (parameter as ITypedDeclaration);
            return declarationWithType.GetFormattedTypeString();
        }

        protected virtual bool MapRestParameters(IList<IDeclaration> realParams, IList<IDeclaration> restParams) {
            return false;
        }   

        #endregion

        /// <summary>
        /// Each argument is compared only with the one before it, so any named argument followed by
        /// a positional one fails: (pos, named, pos) gives false, while (pos, pos, named) gives
        /// true.
        /// </summary>
        private bool IsValidParameters() {
            bool metNamed = false;
            foreach (var parameter in Parameters) {
                if (metNamed && !parameter.IsNamed)
                    return false;

                metNamed = parameter.IsNamed;
            }

            return true;
        }

        /// <summary>
        /// Returns the first declaration whose name matches ignoring case, or null.
        /// </summary>
        protected IDeclaration GetParameter(List<IDeclaration> paramsList, string parameterName) {
            return paramsList.Find((IDeclaration p) => {
                return string.Compare(parameterName, p.Name, ignoreCase: true) == 0;
            });
        }

    }


}
