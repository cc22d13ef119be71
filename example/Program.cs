// The caller's part of an update: a script's text, the compile unit that the Boo compiler would make
// of it, and a configuration. It prints the updated script.
using System;
using System.Collections.Generic;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Util;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.Compiler.TypeSystem.Internal;
using Boo.Lang.Compiler.TypeSystem.Reflection;
using Engine;

namespace BooUpdater.Example
{
	public static class Program
	{
		/// <summary>
		/// Used both as the script's key in the dictionary handed to Update and as the file name in
		/// every node's LexicalInfo (through At); the annotator finds the script's text and Apply
		/// picks out its edits by this name, so the two must agree.
		/// </summary>
		private const string FileName = "Mover.boo";
		private const string Script =
			"import Engine\n" +
			"\n" +
			"class Mover:\n" +
			"\ttimer as Timer\n" +
			"\n" +
			"\tdef Start(thing as Thing, kind as string):\n" +
			"\t\tpause as Timer = Timer()\n" +
			"\t\tthing.AddComponent(\"Body\")\n" +
			"\t\tthing.AddComponent(kind)\n";

		public static void Main()
		{
			// The tab size of 4 must match the columns that At writes; Thing's assembly is where
			// the annotator looks for a type that a string argument names.
			var updater = new BooUpdater(new Configuration(), 4, new[] { typeof(Thing).Assembly });
			var updated = updater.Update(CompileUnitOfScript(), new Dictionary<string, string> { { FileName, Script } });
			Console.Write(updated[FileName]);
		}

		/// <summary>
		/// The nodes with their positions (tabs stop every four columns) and the entities that the
		/// compiler binds. The assignment has no node in the stand-in: its value stands in the
		/// statement.
		/// </summary>
		private static CompileUnit CompileUnitOfScript()
		{
			var timer = new ExternalType(typeof(Timer));
			var start = new Method("Start", new SimpleTypeReference("void") { Entity = new ExternalType(typeof(void)) });
			start.Parameters.Add(new ParameterDeclaration("thing", At(new SimpleTypeReference("Thing") { Entity = new ExternalType(typeof(Thing)) }, 6, 24, 28)));
			start.Parameters.Add(new ParameterDeclaration("kind", At(new SimpleTypeReference("string") { Entity = new ExternalType(typeof(string)) }, 6, 39, 44)));
			// The local's position is its name only; ScriptAnnotator moves past the name's five
			// characters, checks for " as " there, and matches the type's full name "Engine.Timer"
			// or, failing that, its name "Timer", which is what the script writes.
			var pause = At(new Local("pause"), 7, 9, 13);
			pause.Entity = new InternalLocal(pause, timer);
			start.Locals.Add(pause);
			var constructor = new ExternalConstructor(typeof(Timer).GetConstructor(Type.EmptyTypes));
			// The reference ends at column 30, and the call includes its parentheses, ending at
			// 32.
			start.Body.Add(new Statement(At(new MethodInvocationExpression(At(new ReferenceExpression("Timer") { Entity = constructor }, 7, 26, 30)), 7, 26, 32)));
			// The literal's range includes its quotes (28 to 33). Being the only argument and a
			// string, it is tried as a type name, first as written and then under the imported
			// Engine namespace.
			start.Body.Add(new Statement(AddComponentCall(8, At(new StringLiteralExpression("Body"), 8, 28, 33), 34)));
			// The argument is a reference, not a literal, so the annotator sets no resolved-type
			// annotation on this call.
			start.Body.Add(new Statement(AddComponentCall(9, At(new ReferenceExpression("kind"), 9, 28, 31), 32)));

			var mover = At(new ClassDefinition("Mover"), 3, 1, 11);
			mover.Entity = new AbstractInternalType(mover);
			mover.Members.Add(new Field("timer", At(new SimpleTypeReference("Timer") { Entity = timer }, 4, 14, 18)));
			mover.Members.Add(start);
			// With no namespace declaration, Mover's FullName is just "Mover".
			var module = new Module(null);
			// ReplacingAstVisitor.OnModule collects this namespace into Imports, which ResolveType
			// uses to qualify a bare type name.
			module.Imports.Add(new Import("Engine"));
			module.Members.Add(mover);
			var compileUnit = new CompileUnit();
			compileUnit.Modules.Add(module);
			return compileUnit;
		}

		private static MethodInvocationExpression AddComponentCall(int line, Expression argument, int endColumn)
		{
			// The member reference's position is the name after the dot (15 to 26), and the call
			// spans from "thing" at column 9 to the closing parenthesis at endColumn.
			var target = new MemberReferenceExpression(At(new ReferenceExpression("thing"), line, 9, 13), "AddComponent");
			target.Entity = new ExternalMethod(typeof(Thing).GetMethod("AddComponent"));
			return At(new MethodInvocationExpression(At(target, line, 15, 26), argument), line, 9, endColumn);
		}

		private static T At<T>(T node, int line, int column, int endColumn) where T : Node
		{
			node.LexicalInfo = new LexicalInfo(FileName, line, column);
			node.EndSourceLocation = new SourceLocation(line, endColumn);
			return node;
		}

		/// <summary>
		/// Renames Engine.Timer to Engine.Clock and rewrites Engine.Thing.AddComponent(string).
		/// </summary>
		public class Configuration : IConfigurationProvider
		{
			public IEnumerable<TypeReferenceUpdateConfig> TypesToReplace
			{
				get { return new[] { new TypeReferenceUpdateConfig(Utils.MemberReferenceSpecFor("Engine", "Timer", null), Utils.MemberReferenceSpecFor("Engine", "Clock", null)) }; }
			}

			public IEnumerable<StringBasedMethodReplacerConfig> StringBasedMethodsToReplace
			{
				// With isMethod true, a spec matches only a method spec with exactly the parameter
				// list {"System.String"}; the null assembly name and "Engine.Component" take no
				// part in matching.
				get { return new[] { new StringBasedMethodReplacerConfig(new MemberReferenceSpec(null, "Engine", "Thing", "AddComponent", "Engine.Component", new[] { "System.String" }, true)) }; }
			}
		}
	}
}
