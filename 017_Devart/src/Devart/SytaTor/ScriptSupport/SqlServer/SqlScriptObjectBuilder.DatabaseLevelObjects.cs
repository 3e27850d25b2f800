/*
 * Fills the model of the SQL Server object currently being built from parsed statement properties,
 * and finishes some of these objects once a statement ends. Each setter fetches the current object
 * through GetCurrentObject, switches on the property name and reads its value from parameters[1],
 * sometimes with a second value in parameters[2]. Values are stripped of quotes through
 * NameConverter and either assigned to a field or attached as references built by CreateReference
 * with an empty or null span. For ALTER-style statements, some methods do not change a model right
 * away; they store an AlterAction delegate that runs later against the target model. The Close
 * methods walk the name/value pairs in currentParameters, which must be filled before they are
 * called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
	/// <summary>
	/// Represents implementation of script object builder for SqlServer.
	/// </summary>
	public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder
	{
		#region Current object functions

		/// <summary>
		/// Sets the broker priority property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="parameters">The parameters.</param>
		private void SetRemoteBrokerPriorityProperty(string propertyName, object[] parameters)
		{
			SqlBrokerPriorityModel currentObject = base.GetCurrentObject<SqlBrokerPriorityModel>();
			string text = (string)parameters[1];
			string a = propertyName;
			// Property names not matched here, such as a misspelt one, leave the model unchanged.
			if (!(a == "ContractName"))
			{
				if (!(a == "ServiceName"))
				{
					if (!(a == "RemoteServiceName"))
					{
						if (a == "PriorityLevel")
						{
							// The keyword "default", in any case, leaves PriorityLevel untouched;
							// any other text must be a decimal integer, or int.Parse throws
							// FormatException.
							if (!string.Equals(text, "default", StringComparison.InvariantCultureIgnoreCase))
							{
								currentObject.PriorityLevel = int.Parse(text);
							}
						}
					}
					else
					{
						// The keyword "any" means no remote service is recorded, so RemoteService
						// keeps its previous value.
						IfNotAny(text, delegate
						{
							currentObject.RemoteService = base.NameConverter.ClearStringQuotes(text);
						});
					}
				}
				else
				{
					IfNotAny(text, delegate
					{
						currentObject.AddReference(base.CreateReference(text, TextSpan.Empty, DbObjectType.Service, "Service"));
					});
				}
			}
			else
			{
				IfNotAny(text, delegate
				{
					currentObject.AddReference(base.CreateReference(text, TextSpan.Empty, DbObjectType.Contract, "Contract"));
				});
			}
		}

		/// <summary>
		/// Runs the action unless the value is "any" in any letter case; a null value still runs
		/// it, because string.Equals(null, "any") is false.
		/// </summary>
		private void IfNotAny(string value, Action toDo)
		{
			if (!string.Equals(value, "any", StringComparison.InvariantCultureIgnoreCase))
			{
				toDo();
			}
		}

		/// <summary>
		/// Sets the remote service binding.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="parameters">The parameters.</param>
		private void SetRemoteServiceBindingProperty(string propertyName, object[] parameters)
		{
			SqlRemoteServiceBindingModel currentObject = base.GetCurrentObject<SqlRemoteServiceBindingModel>();
			string a = propertyName;
			if (!(a == "ServiceName"))
			{
				if (!(a == "UserName"))
				{
					if (a == "IsAnonymous")
					{
						// parameters[1] must hold a boxed bool here; any other type throws
						// InvalidCastException.
						currentObject.IsAnonymous = (bool)parameters[1];
					}
				}
				else
				{
					currentObject.AddReference(base.CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.User, "User"));
				}
			}
			else
			{
				// The service is stored as plain text, while the user name becomes a reference of
				// type User.
				currentObject.Service = base.NameConverter.ClearStringQuotes((string)parameters[1]);
			}
		}

		private void SetRouteProperty(string propertyName, object[] parameters)
		{
			SqlRouteModel currentObject = base.GetCurrentObject<SqlRouteModel>();
			string a = propertyName;
			if (!(a == "ServiceName"))
			{
				if (!(a == "BrokerInstance"))
				{
					if (!(a == "Lifetime"))
					{
						if (!(a == "Address"))
						{
							if (a == "MirrorAddress")
							{
								currentObject.MirrorAddress = base.NameConverter.ClearStringQuotes((string)parameters[1]);
							}
						}
						else
						{
							currentObject.Address = base.NameConverter.ClearStringQuotes((string)parameters[1]);
						}
					}
					else
					{
						// Lifetime must be decimal integer text; int.Parse throws on anything
						// else.
						currentObject.Lifetime = int.Parse((string)parameters[1]);
					}
				}
				else
				{
					currentObject.BrokerInstance = base.NameConverter.ClearStringQuotes((string)parameters[1]);
				}
			}
			else
			{
				currentObject.ServiceName = base.NameConverter.ClearStringQuotes((string)parameters[1]);
			}
		}

		private void SetServiceProperty(string propertyName, object[] parameters)
		{
			SqlServiceModel currentObject = base.GetCurrentObject<SqlServiceModel>();
			string text = propertyName;
			if (!(text == "QueueName"))
			{
				if (!(text == "ContractName"))
				{
					return;
				}
				// The contract reference gets no description, while the queue reference below is
				// described as "Queue".
				currentObject.AddReference(base.CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.Contract, null));
				return;
			}
			else
			{
				// The queue name arrives as a list of name parts, and each part is stripped of
				// quotes before the reference is built.
				currentObject.AddReference(base.CreateReference(base.NameConverter.ClearQuotes((IList<string>)parameters[1]), TextSpan.Empty, DbObjectType.Queue, "Queue"));
				return;
			}
		}

		private void SetQueueProperty(string propertyName, object[] parameters)
		{
			SqlQueueModel currentObject = base.GetCurrentObject<SqlQueueModel>();
			switch (propertyName)
			{
			case "SetFilegroup":
				// Every filegroup clause adds one more reference, described as "Storage".
				currentObject.AddReference(base.CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.FileGroup, "Storage"));
				break;
			case "ProcedureName":
				// The procedure name is a list of name parts, such as schema and name, with quotes
				// cleared.
				currentObject.AddReference(base.CreateReference(base.NameConverter.ClearQuotes((IList<string>)parameters[1]), TextSpan.Empty, DbObjectType.Procedure, "TargetProcedure"));
				break;
			case "ActivationStatus":
				currentObject.ActivationStatus = (bool)parameters[1];
				break;
			case "Retention":
				currentObject.Retention = (bool)parameters[1];
				break;
			case "MaxQueueReaders":
				// The reader count must be decimal integer text.
				currentObject.MaxQueueReaders = int.Parse((string)parameters[1]);
				break;
			case "PoisonMessgeHandling":
				currentObject.PoisonMessageHandling = (bool)parameters[1];
				break;
			case "Status":
				currentObject.QueueStatus = (bool)parameters[1];
				break;
			case "ExecuteAsClause":
				// The EXECUTE AS text is stored as given, without quote clearing.
				currentObject.ExecuteAs = (string)parameters[1];
				break;
			}
		}

		private void SetContractProperty(string propertyName, object[] parameters)
		{
			// parameters[1] holds the message type name and parameters[2] holds the sender
			// keyword.
			if (propertyName == "SentBy")
			{
				SqlContractModel currentObject = base.GetCurrentObject<SqlContractModel>();
				string text = base.NameConverter.ClearQuotes((string)parameters[1]);
				// Enum.Parse ignores case here and throws ArgumentException on an unknown keyword;
				// the indexer means a repeated message type replaces its earlier usage instead of
				// failing.
				currentObject.MessageUsages[text] = (SendByType)Enum.Parse(typeof(SendByType), (string)parameters[2], true);
				// The reference uses the same quote-cleared name as the MessageUsages key.
				currentObject.AddReference(base.CreateReference(text, TextSpan.Empty, DbObjectType.MessageType, null));
			}
		}

		private void SetCryptographicKeyProperty(string propertyName, object[] parameters)
		{
			// Provider, CreationDisposition and ProviderKeyName apply to both key kinds; other
			// properties are passed on by key.Type, and keys of any other type ignore them.
			SqlCryptographicKeyModel key = base.GetCurrentObject<SqlCryptographicKeyModel>();
			string a = propertyName;
			if (!(a == "Provider"))
			{
				if (!(a == "CreationDisposition"))
				{
					if (!(a == "ProviderKeyName"))
					{
						if (key.Type == DbObjectType.AsymmetricKey)
						{
							// The subtype setter fetches the current object again as its own model
							// type, so that object must really be of that type.
							SetAsymmetricKeyProperty(propertyName, parameters);
							return;
						}
						if (key.Type == DbObjectType.SymmetricKey)
						{
							SetSymmetricKeyProperty(propertyName, parameters);
							return;
						}
					}
					else
					{
						key.ProviderKeyName = base.NameConverter.ClearStringQuotes((string)parameters[1]);
					}
				}
				else
				{
					key.Disposition = ParseDisposition((string)parameters[1]);
				}
			}
			else
			{
				key.AddReference(base.CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.CryptographicProvider, "Provider"));
			}
		}

		private void SetSymmetricKeyProperty(string propertyName, object[] parameters)
		{
			SqlSymmetricKeyModel currentObject = base.GetCurrentObject<SqlSymmetricKeyModel>();
			switch (propertyName)
			{
			case "Password":
				// Passwords accumulate, so each password clause adds one entry.
				currentObject.Passwords.Add(base.NameConverter.ClearStringQuotes((string)parameters[1]));
				break;
			case "CertificateName":
				currentObject.AddReference(base.CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.Certificate, null));
				break;
			case "Algorithm":
				// This Enum.Parse call is case-sensitive, so the algorithm text must match the
				// member name exactly.
				currentObject.Algorithm = (SymmetricAlgorithm)Enum.Parse(typeof(SymmetricAlgorithm), (string)parameters[1]);
				break;
			case "KeySource":
				currentObject.KeySource = base.NameConverter.ClearStringQuotes((string)parameters[1]);
				break;
			case "IdentityValue":
				currentObject.IdentityValue = base.NameConverter.ClearStringQuotes((string)parameters[1]);
				break;
			case "AsymmetricKey":
				currentObject.AddReference(base.CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.AsymmetricKey, null));
				break;
			case "SymmetricKey":
				currentObject.AddReference(base.CreateReference((string)parameters[1], TextSpan.Empty, DbObjectType.SymmetricKey, null));
				break;
			}
		}

		private void SetAsymmetricKeyProperty(string propertyName, object[] parameters)
		{
			SqlAsymmetricKeyModel currentObject = base.GetCurrentObject<SqlAsymmetricKeyModel>();
			
				string a = propertyName;
				if (!(a == "Algorithm"))
				{
					if (!(a == "Password"))
					{
						if (a == "FilePath")
						{
							currentObject.FilePath = base.NameConverter.ClearStringQuotes((string)parameters[1]);
							// parameters[2] carries the executable flag that goes with the path.
							currentObject.IsExecutable = (bool)parameters[2];
						}
					}
					else
					{
						currentObject.Password = base.NameConverter.ClearStringQuotes((string)parameters[1]);
					}
				}
				else
				{
					// The algorithm name must match an AsymmetricAlgorithm member exactly, with
					// the same case.
					currentObject.Algorithm = (AsymmetricAlgorithm)Enum.Parse(typeof(AsymmetricAlgorithm), (string)parameters[1]);
				}
		}

		/// <summary>
		/// Matches in lower case, so "CREATE_NEW" and "create_new" both give CreateNew; any other
		/// value throws ArgumentException.
		/// </summary>
		private CreationDisposition ParseDisposition(string value)
		{
				string text = value.ToLower();
				if (text == "create_new")
				{
					return CreationDisposition.CreateNew;
				}
				if (text == "open_existing")
				{
					return CreationDisposition.OpenExisting;
				}
				throw new ArgumentException();
		}

        private void SetCertificateProperty(string propertyName, object[] parameters)
        {
			SqlCertificateModel currentObject = base.GetCurrentObject<SqlCertificateModel>();
			string text = propertyName;
			if (text != "FilePath")
			{
				if (text != "BinarySource")
				{
					if (text != "PrivateKeyPath")
					{
						if (text != "PrivateKeySource")
						{
							if (text != "EncryptionPassword")
							{
								if (text != "DecryptionPassword")
								{
									if (text != "ForBeginDialog")
									{
										if (!(text == "DateOption"))
										{
											return;
										}
										// For DateOption, parameters[1] names the option and
										// parameters[2] holds its quoted value; dates are kept as
										// text and never parsed.
										string text2 = ((string)parameters[1]).ToLower();
										string value = base.NameConverter.ClearStringQuotes((string)parameters[2]);
										string text3 = text2;
										if (!(text3 == "start_date"))
										{
											if (!(text3 == "expiry_date"))
											{
												if (!(text3 == "subject"))
												{
													// Option names other than start_date, expiry_date
													// and subject are ignored.
													return;
												}
												currentObject.Subject = value;
											}
											else
											{
												currentObject.ExpiryDate = value;
											}
										}
										else
										{
											currentObject.StartDate = value;
										}
									}
									else
									{
										currentObject.IsBeginDialog = (bool)parameters[1];
									}
								}
								else
								{
									currentObject.DecryptionPassword = base.NameConverter.ClearStringQuotes((string)parameters[1]);
								}
							}
							else
							{
								currentObject.EncryptionPassword = base.NameConverter.ClearStringQuotes((string)parameters[1]);
							}
						}
						else
						{
							// Binary sources are kept raw, with no quote clearing, unlike the file
							// paths.
							currentObject.PrivateKeyBinarySource = (string)parameters[1];
						}
					}
					else
					{
						currentObject.PrivateKeyFilePath = base.NameConverter.ClearStringQuotes((string)parameters[1]);
					}
				}
				else
				{
					currentObject.BinarySource = (string)parameters[1];
				}
			}
			else
			{
				currentObject.FilePath = base.NameConverter.ClearStringQuotes((string)parameters[1]);
				currentObject.IsExecutable = (bool)parameters[2];
			}
        }

		private void SetAssemblyProperty(string propertyName, object[] parameters)
		{
			// A non-null alter model means an existing assembly is being altered, so the change is
			// deferred and not applied at once.
			AlterObjectModel alterObjectModel = base.GetCurrentObject<AlterObjectModel>();
			if (alterObjectModel != null)
			{
				// Delegate.Combine chains one delegate per property. When a combined Func is
				// invoked, every delegate runs and the result of the last one is returned; each
				// returns ModifyObject, so the chain does too. The lambda keeps propertyName and
				// the parameters array for that later run.
				alterObjectModel.AlterAction = (Func<IDbObjectModel, AlterActionType>)Delegate.Combine(alterObjectModel.AlterAction, (Func<IDbObjectModel, AlterActionType>)delegate(IDbObjectModel assembly)
				{
					SetAssemblyProperty((SqlAssemblyModel)assembly, propertyName, parameters);
					return AlterActionType.ModifyObject;
				});
			}
			else
			{
				// Outside an alter statement, the current assembly model is set directly.
				SetAssemblyProperty(base.GetCurrentObject<SqlAssemblyModel>(), propertyName, parameters);
			}
		}

		private void SetAssemblyProperty(SqlAssemblyModel assemblyModel, string propertyName, object[] parameters)
		{
			string a = propertyName;
			if (!(a == "AssemblySource"))
			{
				if (!(a == "Permission"))
				{
					if (!(a == "Visibility"))
					{
						if (!(a == "UncheckData"))
						{
							if (a == "AddFile")
							{
								// The alias is optional: with only two parameters, aliasName is
								// null and CreateAssemblyFile picks the file name itself.
								string aliasName = (parameters.Length > 2) ? base.NameConverter.ClearStringQuotes((string)parameters[2]) : null;
								assemblyModel.Files.Add(this.CreateAssemblyFile(assemblyModel, (string)parameters[1], aliasName));
							}
						}
						else
						{
							// This flag is set by the property's presence alone; its parameters
							// are not read.
							assemblyModel.UncheckData = true;
						}
					}
					else
					{
						assemblyModel.IsVisible = (bool)parameters[1];
					}
				}
				else
				{
					assemblyModel.Permission = this.ParseAssemblyPermission((string)parameters[1]);
				}
			}
			else
			{
				// The main source never gets an alias.
				assemblyModel.Source = this.CreateAssemblyFile(assemblyModel, (string)parameters[1], null);
			}
		}

        /// <summary>
        /// Builds either a binary or a path file entry. Text starting with the hex prefix first has
        /// each backslash-plus-newline continuation removed, so that a hex literal split across
        /// lines can pass IsHex. For hex text, the bytes are decoded from the upper-cased text, the
        /// file name falls back to the assembly name and FilePath stays null. Otherwise, the
        /// original value serves as both FilePath and file name, and BinarySource is null. An
        /// alias, when given, always wins as the file name.
        /// </summary>
        private AssemblyFile CreateAssemblyFile(SqlAssemblyModel assemblyModel, string value, string aliasName = null)
        {
			string text = value;
			if (text.StartsWith(MiscUtils.HexPrefix))
			{
				text = text.Replace("\\" + Environment.NewLine, string.Empty);
			}
			bool flag = MiscUtils.IsHex(text);
			return new AssemblyFile
			{
				FileName = (aliasName ?? (flag ? assemblyModel.Name : value)),
				BinarySource = (flag ? MiscUtils.FromHex(text.ToUpperInvariant()) : null),
				FilePath = ((!flag) ? value : null)
			};
        }

		/// <summary>
		/// Compares in upper case against the three permission keywords and throws
		/// ArgumentException on anything else.
		/// </summary>
		private AssemblyPermission ParseAssemblyPermission(string p)
		{
				string text = p.ToUpperInvariant();
				if (text == "SAFE")
				{
					return AssemblyPermission.Safe;
				}
				if (text == "UNSAFE")
				{
					return AssemblyPermission.Unsafe;
				}
				if (text == "EXTERNAL_ACCESS")
				{
					return AssemblyPermission.ExternalAccess;
				}
				throw new ArgumentException();
		}

		public void SetDefaultProperty(string propertyName, object[] parameters)
		{
			if (propertyName == "SetExpression")
			{
				SqlDefaultModel currentObject = base.GetCurrentObject<SqlDefaultModel>();
				// The default's expression is stored as raw text.
				currentObject.Expression = (string)parameters[1];
			}
		}

		private void CloseDefault(IAlterObjectModel alterObject)
		{
			for (int i = 0; i < this.currentParameters.Count; i++)
			{
				KeyValuePair<string, string> p = this.currentParameters[i];
				string key;
				switch (key = p.Key)
				{
				case "@defname":
				{
					List<string> names = new List<string>(base.NameConverter.Split(p.Value));
					alterObject.AddReference(base.CreateReference(names, TextSpan.Empty, DbObjectType.Default, "AlteredObjectName"));
					continue;
				}
				case "@objname":
					break;
				default:
					continue;
				}
				AddDefaultOrRuleBindReference(alterObject, p.Value);
			}
		}

		private void AddDefaultOrRuleBindReference(IAlterObjectModel alterObject, string parameterValue)
		{
			// The number of name parts decides which kinds of target are possible. One part can
			// only be a user data type, two parts can be either a type or a table column, and
			// three or more can only be a column: "dbo.T.C" gives three parts, so Column.
			List<string> list = new List<string>(base.NameConverter.Split(parameterValue));
			DbObjectType type = DbObjectType.Unknown;
			if (list.Count <= 2)
			{
				type |= DbObjectType.UserDataType;
			}
			if (list.Count >= 2)
			{
				type |= DbObjectType.Column;
			}
			List<IDbObjectReference> defRefs = this.CreateDefaultOrRuleTargetReference(list, type, null);
			// First() throws InvalidOperationException if alterObject has no targets yet, so a
			// target must already be attached.
			IDbObjectReference defReference = alterObject.Targets.First<IDbObjectReference>();
			defRefs.ForEach(delegate(IDbObjectReference r)
			{
				// Each candidate target is attached as its own copy, described as
				// AlteredObjectName.
				alterObject.AddReference(new DbObjectReference(r)
				{
					Description = "AlteredObjectName"
				});
			});
			// Plain assignment replaces any earlier AlterAction, so only the last @objname value
			// takes effect when the action runs. A Default or Rule model gets one inaccurate
			// reference that covers all candidates. Any other model gets the first target
			// reference. Either way, the action returns RemoveObject.
			alterObject.AlterAction = delegate(IDbObjectModel model)
			{
				if (model.Type == DbObjectType.Default || model.Type == DbObjectType.Rule)
				{
					model.AddReference(new DbObjectInaccurateReference(defRefs));
				}
				else
				{
					model.AddReference(defReference);
				}
				return AlterActionType.RemoveObject;
			};
		}

		/// <summary>
		/// Builds at most two candidates, the column one first. For ["dbo","T","C"], the column
		/// reference is "C" and its parent table reference is ["dbo","T"]. The type candidate uses
		/// all the parts. Names are copied, so the caller's list is not changed.
		/// </summary>
		private List<IDbObjectReference> CreateDefaultOrRuleTargetReference(IList<string> names, DbObjectType type, TextSpan span = null)
		{
			List<IDbObjectReference> list = new List<IDbObjectReference>(2);
			span = (span ?? TextSpan.Empty);
			if (type.Contains(DbObjectType.Column))
			{
				List<string> list2 = new List<string>(names);
				IDbObjectReference dbObjectReference = base.CreateReference(list2.Last<string>(), span, DbObjectType.Column, "TargetObject");
				list2.RemoveAt(list2.Count - 1);
				dbObjectReference.Parent = base.CreateReference(list2, span, DbObjectType.Table, "TargetObject");
				list.Add(dbObjectReference);
			}
			if (type.Contains(DbObjectType.UserDataType))
			{
				list.Add(base.CreateReference(new List<string>(names), span, DbObjectType.UserDataType, "TargetObject"));
			}
			return list;
		}

		public void SetFulltextStoplistProperty(string propertyName, params object[] parameters)
		{
			SqlFullTextStoplistModel alteringObjekt = base.GetCurrentObject<SqlFullTextStoplistModel>();

            if (propertyName == "SourceStoplist")
            {
				// A null source means the system stoplist; otherwise each name part of the source
				// stoplist is cleared of quotes.
				if (parameters[1] != null)
                {
					IList<string> source = (IList<string>)parameters[1];
					List<string> list = new List<string>();
					foreach (string item in source)
					{
						list.Add(base.NameConverter.ClearQuotes(item));
					}
					alteringObjekt.AddReference(base.CreateReference(list, null, DbObjectType.FulltextStoplist, "Source"));
				}
				else
                {
					alteringObjekt.IsSystemSource = true;
				}
            }
		}

		/// <summary>
		/// parameters[0] is the action name, parameters[1] the word and parameters[2] the language.
		/// They are read only when the stored delegate runs, and that delegate replaces any earlier
		/// AlterAction.
		/// </summary>
		private void SetFulltextStoplistAlterAction(params object[] parameters)
		{
			((IAlterObjectModel)base.CurrentObject).AlterAction = delegate(IDbObjectModel stoplist)
			{
				string value = (string)parameters[2];
				// A quoted language is looked up by name. Hex text goes through Int32Converter,
				// which reads a "0x" prefix. Any other text is read as decimal by Convert.ToInt32,
				// so 1033 stays 1033.
				int languageIdByName = base.NameConverter.IsStringQuoted(value) ? ModelUtils.GetLanguageIdByName(base.NameConverter.ClearStringQuotes(value)) : (MiscUtils.IsHex(value) ? ((int)new Int32Converter().ConvertFromString(value)) : Convert.ToInt32(value));
				((SqlFullTextStoplistModel)stoplist).Stopwords.Add(new SqlFullTextStopword
				{
					IsDropped = string.Equals((string)parameters[0], "DropMember"),
					Word = base.NameConverter.ClearStringQuotes((string)parameters[1]),
					Language = languageIdByName
				});
				return AlterActionType.ModifyObject;
			};
		}

		public void SetMessageTypeProperty(string propertyName, params object[] parameters)
		{
			SqlMessageTypeModel currentObject = base.GetCurrentObject<SqlMessageTypeModel>();
			// Only the validation setting is handled; other property names do nothing.
			if (!(propertyName == "ValidationType"))
			{
				return;
			}
			// Unknown validation keywords give None instead of throwing.
			MessageValidationType messageValidationType = this.GetValidationParameter((string)parameters[1]);
			currentObject.ValidationType = messageValidationType;
			if (messageValidationType == MessageValidationType.ValidXml)
			{
				// Only VALID_XML carries a schema collection name, taken as name parts from
				// parameters[2].
				IDbObjectReference value = this.CreateReference(base.NameConverter.ClearQuotes((IList<string>)parameters[2]), null, DbObjectType.XmlSchemaCollection, null);
				currentObject.ValidationSchema = value;
			}
		}

		private MessageValidationType GetValidationParameter(string validationParam)
		{
				string text = validationParam.ToUpperInvariant();
				if (text == "EMPTY")
				{
					return MessageValidationType.Empty;
				}
				if (text == "WELL_FORMED_XML")
				{
					return MessageValidationType.WellFormedXml;
				}
				if (text == "VALID_XML")
				{
					return MessageValidationType.ValidXml;
				}
				return MessageValidationType.None;
		}

		public void SetPartitionFunctionProperty(string propertyName, params object[] parameters)
		{
			SqlPartitionFunctionModel currentObject = base.GetCurrentObject<SqlPartitionFunctionModel>();
			string text = propertyName;
			// The RangeSide property alone switches to Right, without reading its parameters; if
			// it never arrives, RangeSide keeps its earlier value.
			if (!(text == "RangeSide"))
			{
				if (!(text == "ExpressionItem"))
				{
					return;
				}
				// Boundary values are appended as raw text in the order the calls arrive.
				currentObject.Values.Add((string)parameters[1]);
				return;
			}
			else
			{
				currentObject.RangeSide = PartitionSide.Right;
				return;
			}
		}

		public void SetPartitionSchemeProperty(string propertyName, object[] parameters)
		{
			SqlPartitionSchemeModel currentObject = base.GetCurrentObject<SqlPartitionSchemeModel>();
			string text = propertyName;
			if (!(text == "ApplyToAll"))
			{
				if (!(text == "Function"))
				{
					if (!(text == "SetFilegroup"))
					{
						return;
					}
					// Each filegroup clause adds one more reference described as "Filegroup".
					currentObject.AddReference(base.CreateReference((string)parameters[1], null, DbObjectType.FileGroup, "Filegroup"));
					return;
				}
				else
				{
					currentObject.AddReference(base.CreateReference((string)parameters[1], null, DbObjectType.PartitionFunction, "Source"));
				}
			}
			else
			{
				currentObject.ApplyToAll = true;
				return;
			}
		}

		private void CloseApplicationRole(SqlApplicationRoleModel role)
		{
			// An explicit default schema is kept; only a missing one falls back to the schema in
			// effect while the script is built.
			if (role.DefaultSchema == null)
			{
				role.DefaultSchema = new DbObjectReference(this.CurrentSchema);
			}
		}

		private void CloseDatabaseRole(IAlterObjectModel role)
		{
			for (int i = 0; i < this.currentParameters.Count; i++)
			{
				KeyValuePair<string, string> p = this.currentParameters[i];
				string key;
				switch (key = p.Key)
				{
				case "@rolename":
				{
					role.AddReference(base.CreateReference(p.Value, null, role.Type, "AlteredObjectName"));
					continue;
				}
				case "@membername":
					break;
				default:
					continue;
				}
				this.SetDatabaseRoleAlterAction(role, p.Value);
			}
		}
		#endregion
	}
}
