/*
 * Binds one property of a parameters type, picked by a lambda, to the editor model. The
 * constructor pulls that property's getter and setter out of the expression, and the get and set
 * methods invoke them by reflection on model.Parameters. Subclasses reuse InvokeGet to seed their
 * dialogs.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
	public class AttributeValueConverter<TParameters> : IAttributeValueConverter
		where TParameters : BaseCommandLineParameters
	{
		private readonly MethodInfo _getMethodInfo;
		private readonly MethodInfo _setMethodInfo;

		public AttributeValueConverter(Expression<Func<TParameters, object>> property)
		{
			// Only a bare member access passes this check, such as p => p.Name. A value-type
			// property gets wrapped in a conversion node because of the object return type, so its
			// body is not a MemberExpression and the constructor throws.
			if (property.Body is MemberExpression memberExpression)
			{
				var propertyInfo = (PropertyInfo)memberExpression.Member;
				_getMethodInfo = propertyInfo.GetGetMethod();
				_setMethodInfo = propertyInfo.GetSetMethod();
			}
			else
			{
				throw new ArgumentException("Invalid expression value. Only properties expressions are allowed.");
			}
		}

		public object GetValueFromModel(CmdEditorBuilderModel model)
		{
			return InvokeGet(model.Parameters);
		}

		public void SetValueToModel(CmdEditorBuilderModel model, object value)
		{
			InvokeSet(model.Parameters, value);
		}

		protected object InvokeGet(object parameters)
		{
			return _getMethodInfo.Invoke(parameters, null);
		}

		protected void InvokeSet(object parameters, object value)
		{
			_setMethodInfo.Invoke(parameters, new[] { value });
		}
	}
}
