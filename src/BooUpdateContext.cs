/*
 * Extends the framework's update context with the state one Boo update shares: a replacement
 * collector built with the given tab size, a resolver that looks up types in its registered
 * assemblies, and the compile unit being updated.
 */
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core;
using APIUpdater.Framework.Core.Replacements;
using BooUpdater.Replacements;
using Boo.Lang.Compiler.Ast;
using APIUpdater.Framework.Core.Replacements.Actions;
using APIUpdater.Framework.Core.Replacements.Checks;
using APIUpdater.Framework.Contexts;
using APIUpdater.Framework.Util;

namespace BooUpdater
{
    public class BooUpdateContext : APIUpdaterContext
    {
        #region Ctors
        public BooUpdateContext(IConfigurationProvider configuration, int tabSize)
            : base (configuration)
        {
            Collector = new ReplacementCollector(tabSize);
            Resolver = new Resolver();
        }
        #endregion

        #region Properties

        public ReplacementCollector Collector
        {
            get;
            set;
        }

        public Resolver Resolver 
        { 
            get;
            // Only the constructor sets the resolver, so callers add assemblies to its list
            // instead of replacing it.
            private set;
        }

		internal CompileUnit CompileUnit
		{
			get; set;
		}
		#endregion
	}
}
