/*
 * Enumerates the node kinds a SQL syntax tree can hold: whole statements, their variants such as
 * CreateTable, clauses, lists, expression forms, names and attributes.
 */
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using System;

namespace VelneNo.Syntax.Parsers
{
	internal enum SqlNodeType
	{
		/// <summary>
		/// None is 0, the default for an unset node kind. No member has an explicit value, so each
		/// takes the next ordinal, and inserting or moving a member renumbers every member after
		/// it.
		/// </summary>
		None,
		Unit,
		Create,
		Alter,
		Drop,
		Select,
		Insert,
		Update,
		Delete,
		Set,
		Show,
		Describe,
		Grant,
		Revoke,
		Commit,
		Compact,
		Roolback,
		Shutdown,
		CreateTable,
		CreateView,
		CreateSchema,
		CreateUser,
		CreateSequence,
		AlterUser,
		AlterTable,
		DropView,
		DropSchema,
		DropUser,
		DropSequence,
		DropTable,
		AddStatement,
		DropStatement,
		AlterStatement,
		PrimaryKeyStatement,
		ForeignKeyStatement,
		CheckStatement,
		UniqueStatement,
		WhereStatement,
		LimitStatement,
		FromStatement,
		HavingStatement,
		OrderbyStatement,
		GroupbyStatement,
		DefaultStatement,
		DeleteStatement,
		UpdateStatement,
		ReferenceStatement,
		SetStatement,
		IdentifierList,
		ColumnList,
		PrivilegesList,
		UserList,
		ArgumentList,
		/// <summary>
		/// Expression kinds name operator groups such as Or, And, Equality, Relational, Additive
		/// and Multiplicative, not single operators.
		/// </summary>
		Expression,
		AdditiveExpression,
		OrExpression,
		AndExpression,
		MultiplicativeExpression,
		LikeExpression,
		RelationalExpression,
		EqualityExpression,
		PrimaryExpression,
		PrefixedUnaryExpression,
		UnaryExpression,
		InvocationExpression,
		MemberAccessExpression,
		ParenthesizedExpression,
		TableName,
		TableAlias,
		SchemaName,
		VariableName,
		ColumnName,
		ColumnAlias,
		ContraintName,
		Attribute,
		AccountAttribute,
		PasswordAttribute,
		AutoCommitAttribute,
		IsolationLevelAttribute,
		TypeAttribute,
		PrimaryKeyAttribute,
		DatabaseObjectAttribute,
		TriggerAttribute
	}
}
