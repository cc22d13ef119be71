/*
 * Extension helpers that connect Boo's compiler AST and type system to the updater framework. They
 * classify nodes: literals, constructor calls, types left for inference, and value type creation
 * through eval. They turn external and internal entities into MemberReferenceSpec values that
 * describe namespace, type, member, return type and parameter types. They also convert between
 * LexicalInfo, SourceLocation, SourcePosition and SourceRange. Nested type names are changed from
 * reflection's '+' to '.', so specs built from reflection and from Boo entities use the same
 * separator.
 */
using System;
using Boo.Lang;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.Compiler.TypeSystem;
using Boo.Lang.Compiler.TypeSystem.Internal;
using Boo.Lang.Compiler.TypeSystem.Reflection;
using Boo.Lang.Compiler.TypeSystem.Services;
using System.Linq;
using Boo.Lang.Compiler.Steps;
using System.Reflection;
using System.CodeDom;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Util;
using APIUpdater.Framework.Core.Replacements;

namespace BooUpdater
{
	public static partial class BooExtensions
	{
		public static string FullMethodName(this IMethod method)
		{
			// Builds the return type name, the declaring type's full name and the method name,
			// then each parameter's type full name and its own FullName separated by a space, with
			// the parameters joined by commas and no spaces.
			return string.Format("{0} {1}::{2}({3})", method.ReturnType.Name, method.DeclaringType.FullName, method.Name,
				string.Join(",", method.GetParameters().Select(p => p.Type.FullName + " " + p.FullName)));
		}

		public static bool IsLiteralExpression(this Expression expr)
		{
			// Only these six literal kinds count; any other node type, such as a null literal,
			// yields false.
			switch (expr.NodeType)
			{
				case NodeType.BoolLiteralExpression:
				case NodeType.DoubleLiteralExpression:
				case NodeType.IntegerLiteralExpression:
				case NodeType.RELiteralExpression:
				case NodeType.StringLiteralExpression:
				case NodeType.TimeSpanLiteralExpression:
					return true;
				default:
					return false;
			}
		}

		public static ExternalType ValueTypeInstantiation(this Node node)
		{
			var methodInvoc = node.ParentNode as MethodInvocationExpression;
			// Matches only a reference to the builtin eval invoked with exactly two arguments; the
			// second argument's type is returned when it is an external type, otherwise null.
			return !ReferenceEquals(node.Entity, BuiltinFunction.Eval) || methodInvoc == null || methodInvoc.Arguments.Count != 2 ? null
				: methodInvoc.Arguments[1].ExpressionType as ExternalType;
		}

		public static bool IsInferredElementType(this Node node)
		{
			// A node with a valid end location is treated as written out in source, so it is never
			// reported as inferred.
			if (node.EndSourceLocation.IsValid)
				return false;

			// Otherwise the node counts as inferred only when it is the return type of its parent
			// method, or the type of its parent field or property.
			var method = node.ParentNode as Method;
			if (method != null)
				return method.ReturnType == node;

			var field = node.ParentNode as Field;
			if (field != null)
				return field.Type == node;

			var property = node.ParentNode as Property;
			return property != null && property.Type == node;
		}

		public static bool IsCtorInvocation(this Node node)
		{
			var methodInvocation = node as MethodInvocationExpression;
			// Requires the invocation's target to be bound to an entity, since its EntityType is
			// read directly.
			return methodInvocation != null && methodInvocation.Target.Entity.EntityType == EntityType.Constructor;
		}

		public static Statement FindRootStatement(this Node node)
		{
			return node.FindParent<Statement>();
		}

		public static Node FindExpressionRoot(this Node node)
		{
			var rootFinder = new RootReferenceExtractor();
			node.Accept(rootFinder);
			return rootFinder.Root;
		}

		/// <summary>
		/// Handles three entity kinds in order: external types, internal types, and external
		/// constructors, which map to their declaring type. Any other entity yields null.
		/// </summary>
		public static MemberReferenceSpec AsReferenceSpec(this IEntity entity)
		{
			var externalType = entity as ExternalType;
			if (externalType != null) return MemberReferenceSpecFor(externalType);

			var internalEntity = entity as AbstractInternalType;
			if (internalEntity != null)
				return Utils.MemberReferenceSpecFor(internalEntity.ParentNamespace.FullName, internalEntity.Name,
													internalEntity.DeclaringEntity == null ? null : internalEntity.DeclaringEntity.Name);
			var externalCtor = entity as ExternalConstructor;
			return externalCtor == null ? null : MemberReferenceSpecFor(externalCtor.DeclaringType as ExternalType);
		}

		private static MemberReferenceSpec MemberReferenceSpecFor(ExternalType externalType)
		{
			// Reads the reflection Type behind the Boo wrapper; the outer type's name is passed
			// for a nested type, otherwise null.
			return Utils.MemberReferenceSpecFor(externalType.ActualType.Namespace, externalType.ActualType.Name,
				externalType.ActualType.DeclaringType != null ? externalType.ActualType.DeclaringType.Name : null);
		}

		public static MemberReferenceSpec AsReferenceSpec(this IExternalEntity entity)
		{
			// Constructors get the Null spec rather than a member description.
			if (entity.EntityType == EntityType.Constructor)
				return MemberReferenceSpec.Null;

			Type declaringType = entity.MemberInfo.DeclaringType;

			var declTypeName = declaringType.Name.NormalizeInnerClassName();
			// Non-method members are described by their member type's full reflection name, with
			// no parameter list, and are flagged as not a method.
			if (entity.EntityType != EntityType.Method)
			{
				var underlyingType = ((IMember)entity).Type.ElementType; //Only external type implement this property, so this is the simplest way to get their Type for us
				return new MemberReferenceSpec(null, declaringType.Namespace, declTypeName, entity.MemberInfo.Name, underlyingType.FullUnderlyingTypeName(), null, false);
			}

			// Methods add the return type and every parameter type by full name, with '.' for
			// nesting, and are flagged as methods.
			var method = (MethodInfo)entity.MemberInfo;
			return new MemberReferenceSpec(null, declaringType.Namespace, declTypeName, entity.MemberInfo.Name, method.ReturnType.FullName.NormalizeInnerClassName(),
					method.GetParameters().Select(p => p.ParameterType.FullName.NormalizeInnerClassName()), true);
		}

		public static string FullUnderlyingTypeName(this IType t)
		{
			// The cast throws for any type that is not an ExternalType, so callers must pass
			// external types only.
			var externalType = (ExternalType) t;
			return externalType.ActualType.FullName;
		}

		public static MemberReferenceSpec AsReferenceSpec(this IMethod entity)
		{
			var extMethod = entity as ExternalMethod;
			// Only external entities that are ordinary methods are read through reflection; an
			// external constructor falls through to the all-null spec at the end.
			if (extMethod != null && extMethod.EntityType == EntityType.Method)
			{
				var method = (MethodInfo)extMethod.MethodInfo;
				return new MemberReferenceSpec(null, method.DeclaringType.Namespace, method.DeclaringType.Name.NormalizeInnerClassName(), method.Name, method.ReturnType.FullName.NormalizeInnerClassName(),
					method.GetParameters().Select(p => p.ParameterType.FullName.NormalizeInnerClassName()), true);
			}

			var intMethod = entity as InternalMethod;
			if (intMethod != null)
			{
				var methodDecl = (Method)intMethod.Node;
				// A return type that failed to resolve yields the same all-null spec as an
				// unrecognized method.
				if (methodDecl.ReturnType.Entity is Error) //Bail out
					return new MemberReferenceSpec(null, null, null, null, null, null, false);

				// External types give their reflection name, internal ones their entity's full name;
				// both use '.' for nested types.
				Func<IEntity, string> fullNameExtractor =
					e => ((e is ExternalType) ? ((ExternalType)e).ActualType.FullName : e.FullName).NormalizeInnerClassName();
				
				// Methods declared in source get an empty namespace, unlike the null namespace of
				// the failure spec.
				return new MemberReferenceSpec(null, "", methodDecl.DeclaringType.Name.NormalizeInnerClassName(),
					methodDecl.Name, fullNameExtractor(methodDecl.ReturnType.Entity),
					methodDecl.Parameters.Select(p => fullNameExtractor(p.Type.Entity)), true);
			}
			// Any other kind of method yields the all-null, non-method spec.
			return new MemberReferenceSpec(null, null, null, null, null, null, false);
		}

		public static LexicalInfo AsLexicalInfo(this SourceLocation self, string fileName = null)
		{
			// A null file name becomes an empty string.
			return new LexicalInfo(fileName ?? string.Empty, self.Line, self.Column);
		}

		//Please forgive these XXX as<Something>, they are needed because Boo has no extension properties, for now :)
		internal static SourceLocation OffsetedBy(this SourceLocation self, int lines, int columns)
		{
			// Adds the deltas to line and column without checking that the result stays inside the
			// text.
			return new SourceLocation(self.Line + lines, self.Column + columns);
		}

		internal static LexicalInfo OffsetedBy(this LexicalInfo self, int lines, int columns)
		{
			return new LexicalInfo(self.FileName, self.Line + lines, self.Column + columns);
		}

		internal static LexicalInfo AtColumn(this LexicalInfo self, int column)
		{
			return new LexicalInfo(self.FileName, self.Line, column);
		}

		internal static SourceLocation AsSourceLocation(this LexicalInfo self)
		{
			return new SourceLocation(self.Line, self.Column);
		}

		internal static SourceRange SourceRange(this Node self)
		{
			// The start comes from the node's LexicalInfo and the end from its EndSourceLocation.
			return new SourceRange(self.LexicalInfo.Line, self.LexicalInfo.Column, self.EndSourceLocation.Line,
								   self.EndSourceLocation.Column);
		}

		internal static SourceRange SourceRangeWithLength(this LexicalInfo self, int desiredLength)
		{
			return new SourceRange(self.Line, self.Column, self.Line, self.Column + desiredLength);
		}

		internal static SourcePosition SourcePosition(this Node self)
		{
			return self.LexicalInfo.SourcePosition();
		}

		internal static SourcePosition SourcePosition(this LexicalInfo self)
		{
			return new SourcePosition(self.Line, self.Column);
		}

		internal static SourcePosition SourcePosition(this SourceLocation self)
		{
			return new SourcePosition(self.Line, self.Column);
		}
	}

	internal static class StringExensions
	{
		public static string NormalizeInnerClassName(this string name)
		{
			// For example, System.Environment+SpecialFolder becomes
			// System.Environment.SpecialFolder.
			return name.Replace('+','.');
		}
	}
}
