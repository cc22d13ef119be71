using System.Collections.Generic;
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core.Replacements;
using Boo.Lang.Compiler.Ast;

namespace BooUpdater
{
	/// <summary>
	/// Base of the visitors of one update run: the run's context, and the namespaces that the
	/// module being visited imports.
	/// </summary>
	public abstract class ReplacingAstVisitor : DepthFirstVisitor
	{
		protected ReplacingAstVisitor(BooUpdateContext context)
		{
			Context = context;
		}

		public BooUpdateContext Context { get; private set; }

		public IConfigurationProvider Configuration
		{
			get { return Context.Configuration; }
		}

		public IUpdateCollector<LexicalInfo> UpdateCollector
		{
			get { return Context.Collector; }
		}

		protected ISet<string> Imports { get; private set; }

		public override void OnModule(Module node)
		{
			Imports = new HashSet<string>(node.Imports.Select(import => import.Namespace));
			base.OnModule(node);
		}
	}
}
