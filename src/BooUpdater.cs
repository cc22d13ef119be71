using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using APIUpdater.Framework.Configuration;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.Compiler.TypeSystem;
using Boo.Lang.Compiler.TypeSystem.Internal;
using Boo.Lang.Compiler.TypeSystem.Reflection;

namespace BooUpdater
{
	/// <summary>
	/// Runs one update over a compile unit and gives back each script's updated text.
	/// </summary>
	public class BooUpdater
	{
		private readonly IConfigurationProvider configuration;
		private readonly int tabSize;
		private readonly IEnumerable<Assembly> referencedAssemblies;

		public BooUpdater(IConfigurationProvider configuration, int tabSize, IEnumerable<Assembly> referencedAssemblies)
		{
			this.configuration = configuration;
			this.tabSize = tabSize;
			this.referencedAssemblies = referencedAssemblies;
		}

		/// <summary>
		/// Set where the scripts are in the related syntax that the replacers have own branches for.
		/// </summary>
		public static bool UpdatingUnityScript { get; set; }

		/// <summary>
		/// Takes the unit as the Boo compiler made it and each script's text, keyed by the file name
		/// that its nodes' LexicalInfo carries.
		/// </summary>
		public IDictionary<string, string> Update(CompileUnit compileUnit, IDictionary<string, string> scripts)
		{
			var context = new BooUpdateContext(configuration, tabSize) { CompileUnit = compileUnit };
			foreach (var assembly in referencedAssemblies)
				context.Resolver.Assemblies.Add(assembly);

			compileUnit.Accept(new ScriptAnnotator(context, scripts.ToDictionary(script => script.Key, script => new BooDocument(script.Value, tabSize))));
			compileUnit.Accept(new TypeReferenceReplacer(context));
			compileUnit.Accept(new StringBasedAddComponentReplacer(context));
			return scripts.ToDictionary(script => script.Key, script => context.Collector.Apply(script.Key, script.Value));
		}
	}

	/// <summary>
	/// Sets what the replacers read: where a local's written type stands, and the type that a
	/// call's string argument names.
	/// </summary>
	internal class ScriptAnnotator : ReplacingAstVisitor
	{
		private readonly IDictionary<string, BooDocument> documents;
		private readonly string separator = new BooBasedLanguageTraits().VarDeclarationSeparator;
		private readonly Regex separatorFollowsName;

		public ScriptAnnotator(BooUpdateContext context, IDictionary<string, BooDocument> documents) : base(context)
		{
			this.documents = documents;
			separatorFollowsName = new Regex(@"\G[ \t]+" + Regex.Escape(separator) + @"[ \t]");
		}

		/// <summary>
		/// Only where the separator follows the local's own name on its line ("name as Type").
		/// </summary>
		public override void OnLocal(Local node)
		{
			var local = node.Entity as InternalLocal;
			BooDocument document;
			if (local == null || !documents.TryGetValue(node.LexicalInfo.FileName, out document))
				return;

			var nameEnd = node.LexicalInfo.OffsetedBy(0, node.Name.Length);
			if (!separatorFollowsName.IsMatch(document.Text, document.GetOffset(nameEnd.Line, nameEnd.Column)))
				return;

			var typeStart = document.TokenSourceLocationFollowing(nameEnd, separator).AsLexicalInfo(node.LexicalInfo.FileName);
			var typeEnd = document.EndSourceLocationFor(typeStart, local.Type.FullName) ?? document.EndSourceLocationFor(typeStart, local.Type.Name);
			if (typeEnd != null)
				node[node] = new TokenSourceLocation(typeStart, typeEnd);
		}

		public override void OnMethodInvocationExpression(MethodInvocationExpression node)
		{
			base.OnMethodInvocationExpression(node);
			var literal = node.Arguments.Count == 1 ? node.Arguments[0] as StringLiteralExpression : null;
			var type = literal == null ? null : ResolveType(literal.Value);
			if (type != null)
				node[ResolvedTypeNameLiteralAnnotation.Key] = new ResolvedTypeNameLiteralAnnotation(type);
		}

		/// <summary>
		/// A class that the unit defines wins over a type of the referenced assemblies, which is
		/// looked for under the name as written, then under each imported namespace.
		/// </summary>
		private IEntity ResolveType(string name)
		{
			var finder = new TypeDefinitionFinder(name);
			Context.CompileUnit.Accept(finder);
			if (finder.Type != null)
				return finder.Type.Entity;

			var type = new[] { name }.Concat(Imports.Select(import => import + "." + name))
				.Select(Context.Resolver.ResolveType).FirstOrDefault(candidate => candidate != null);
			return type == null ? null : new ExternalType(type);
		}
	}
}
