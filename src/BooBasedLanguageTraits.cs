/*
 * Supplies Boo's syntax pieces as overridable defaults: no keyword for object creation, 'pass' for
 * an empty statement, and 'as' between a variable and its type. Statements are separated by a
 * marker string, nodes added to the tree count as zero length, and no statements are wrapped in
 * blocks.
 */
using APIUpdater.Framework.Configuration;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.Compiler.TypeSystem;
using Boo.Lang.Compiler.TypeSystem.Internal;
using Boo.Lang.Compiler.TypeSystem.Reflection;
using APIUpdater.Framework.Util;
using APIUpdater.Framework.Core;
using APIUpdater.Framework.Core.Replacements;
using Node = Boo.Lang.Compiler.Ast.Node;

namespace BooUpdater
{
	public class BooBasedLanguageTraits
	{
		public virtual string NewExpression { get { return ""; } }
		public virtual string EmptyStatement { get { return "pass"; } }
		public virtual string VarDeclaration { get { return ""; } }
		public virtual string VarDeclarationSeparator { get { return "as"; } }
		public virtual string StatementSeparator { get { return "[@BOO-STATEMENT@]"; } }

		public virtual int ArtificialAstNodeLength(Node node)
		{
			return 0;
		}

		public virtual void WrapStatementsInBlockIfNeeded(MemberReferenceExpression node, IUpdateCollector<LexicalInfo> updateCollector)
		{
		}
	}
}
