/*
 * Unit tests for the updater's building blocks on small hand-built input: mapping line and column
 * to offsets, qualifying type names, matching member reference specs, ordering collected edits,
 * and the resolver's assembly order. Lines and columns are 1-based, and tabs advance columns to
 * the next tab stop.
 */
using System;
using System.Collections.Generic;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core.Replacements;
using APIUpdater.Framework.Util;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.Compiler.TypeSystem;
using Boo.Lang.Compiler.TypeSystem.Reflection;
using BooUpdater.Replacements;
using Engine;
using Xunit;

namespace BooUpdater.Tests
{
	public class RuleTests
	{
		[Fact]
		public void DocumentCountsTabStopsAndEachKindOfLineEnd()
		{
			// Offsets run a=0, tab=1, b=2, \r\n=3-4, c=5, \r=6, d=7; with tab size 4 the tab at
			// column 2 puts b at column 5, and both \r\n and a lone \r end a line.
			var document = new BooDocument("a\tb\r\nc\rd", 4);

			Assert.Equal(2, document.GetOffset(1, 5));
			Assert.Equal(5, document.GetOffset(2, 1));
			Assert.Equal(7, document.GetOffset(3, 1));
			var d = document.OffsetToSourceLocation(7);
			Assert.Equal(new[] { 3, 1 }, new[] { d.Line, d.Column });
			// End locations are inclusive, so the one-character token b ends where it starts; text
			// that does not match the source there gives null.
			var b = document.EndSourceLocationFor(new LexicalInfo(UpdateTests.File, 1, 5), "b");
			Assert.Equal(new[] { 1, 5 }, new[] { b.Line, b.Column });
			Assert.Null(document.EndSourceLocationFor(new LexicalInfo(UpdateTests.File, 1, 5), "c"));
			Assert.Equal(-1, document.FindPrevious(new LexicalInfo(UpdateTests.File, 3, 1), 'x').Line);
			Func<int, int, char, int[]> previous = (line, column, c) =>
			{
				var found = document.FindPrevious(new LexicalInfo(UpdateTests.File, line, column), c);
				return new[] { found.Line, found.Column };
			};
			// Searches cross line ends, and a tab is reported at the column where it starts, not
			// where it expands to.
			Assert.Equal(new[] { 1, 5 }, previous(2, 1, 'b'));
			Assert.Equal(new[] { 2, 1 }, previous(3, 1, 'c'));
			Assert.Equal(new[] { 1, 2 }, previous(1, 5, '\t'));
			Assert.Equal(2, new BooDocument("a\tb", 1).GetOffset(1, 3));
		}

		[Fact]
		public void NameIsQualifiedWhereItsNamespaceIsNotImportedOrAClassOfThatNameIsInScope()
		{
			var imports = new HashSet<string> { "Engine" };
			var clockInScope = UpdateTests.Unit(null, new ClassDefinition("Clock"));
			var clockElsewhere = UpdateTests.Unit(new NamespaceDeclaration("Other"), new ClassDefinition("Clock"));

			// Clock stays short only with Engine imported and no Clock in the unit's global
			// namespace; a Clock in namespace Other does not clash.
			Assert.Equal("Engine.Clock", "Clock".QualifyAsRequired("Engine.Clock", new HashSet<string>(), clockElsewhere));
			Assert.Equal("Clock", "Clock".QualifyAsRequired("Engine.Clock", imports, clockElsewhere));
			Assert.Equal("Engine.Clock", "Clock".QualifyAsRequired("Engine.Clock", imports, clockInScope));
			Assert.Equal("Clock", "Clock".QualifyAsRequired("Clock", new HashSet<string>(), clockInScope));
		}

		[Fact]
		public void SpecMatchesTheSameNamesAndForAMethodTheSameParameterTypes()
		{
			var timer = Utils.MemberReferenceSpecFor("Engine", "Timer", null);
			IExternalEntity addComponent = new ExternalMethod(typeof(Thing).GetMethod("AddComponent"));

			Assert.True(timer.Matches(new ExternalType(typeof(Timer)).AsReferenceSpec()));
			Assert.False(timer.Matches(Utils.MemberReferenceSpecFor("Other", "Timer", null)));
			Assert.False(timer.Matches(null));
			// With Outer as third argument the spec matches the nested spelling Outer.Inner.
			Assert.True(Utils.MemberReferenceSpecFor("Engine", "Inner", "Outer").Matches(new MemberReferenceSpec(null, "Engine", "Outer.Inner", null, null, null, false)));
			// Parameter type names count too: AddComponent takes a string, so the Int32 spec does
			// not match.
			Assert.True(new StringBasedMethodReplacerConfig(MethodSpec("System.String")).Matches(addComponent.AsReferenceSpec()));
			Assert.False(new StringBasedMethodReplacerConfig(MethodSpec("System.Int32")).Matches(addComponent.AsReferenceSpec()));
		}

		[Fact]
		public void EditsAtOnePositionKeepTheirOrderAndAMovedRangeTakesTheEditsWithinIt()
		{
			var collector = new ReplacementCollector(4);
			var context = new LexicalInfo(UpdateTests.File, 1, 5);

			// With tab size 4, a is at column 5, b at 6 and c at 8. H stays before a while B,
			// inside the moved range ab, travels with it to before c; there the moved text and ',
			// ' keep their call order, and the Other.boo edit is left out of Mover.boo.
			collector.Insert(new SourcePosition(1, 5), "H", context);
			collector.Replace(new SourceRange(1, 6, 1, 6), "B", context);
			collector.Move(new SourceRange(1, 5, 1, 6), new SourcePosition(1, 8), context);
			collector.Insert(new SourcePosition(1, 8), ", ", context);
			collector.Insert(new SourcePosition(1, 8), "x", new LexicalInfo("Other.boo", 1, 8));

			Assert.Equal("\tH(aB, c)\n", collector.Apply(UpdateTests.File, "\tab(c)\n"));
		}

		[Fact]
		public void ResolverTakesTheFirstAssemblyThatHasTheType()
		{
			var resolver = new Resolver();
			resolver.Assemblies.Add(typeof(RuleTests).Assembly);
			resolver.Assemblies.Add(typeof(Thing).Assembly);

			// Engine.Component is declared in this test assembly, which is added first, so it is
			// found there.
			Assert.Same(typeof(RuleTests).Assembly, resolver.ResolveType("Engine.Component").Assembly);
			Assert.Same(typeof(Thing), resolver.ResolveType("Engine.Thing"));
			Assert.Null(resolver.ResolveType("Engine.Nothing"));
		}

		private static MemberReferenceSpec MethodSpec(string parameterType)
		{
			return new MemberReferenceSpec(null, "Engine", "Thing", "AddComponent", null, new[] { parameterType }, true);
		}
	}
}

namespace Engine
{
	/// <summary>
	/// Has the full name of an engine type, for the resolver's order.
	/// </summary>
	internal class Component
	{
	}
}
