/*
 * End-to-end tests that build a Boo AST by hand, with positions matching the script text, run
 * BooUpdater with the example configuration over one file and compare the rewritten text. They
 * check Timer renamed to Clock wherever the type is written, and AddComponent with a string
 * argument turned into either the generic call or a runtime helper call carrying the call's
 * location.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.Compiler.TypeSystem;
using Boo.Lang.Compiler.TypeSystem.Internal;
using Boo.Lang.Compiler.TypeSystem.Reflection;
using Engine;
using Xunit;

namespace BooUpdater.Tests
{
	public class UpdateTests
	{
		/// <summary>
		/// Each node's LexicalInfo names this file, the key under which Update stores the script.
		/// </summary>
		internal const string File = "Mover.boo";
		private const string Header = "import Engine\n\nclass Mover:\n";
		private static readonly ExternalType Timer = new ExternalType(typeof(Timer));
		private static readonly ExternalConstructor TimerConstructor = new ExternalConstructor(typeof(Timer).GetConstructor(Type.EmptyTypes));

		[Fact]
		public void RenamedTypeIsRewrittenWhereverItIsWrittenAndNotWhereInferred()
		{
			// The return type Engine.Timer, columns 36 to 47, is replaced whole by Clock, since
			// Engine is imported and the unit declares no Clock.
			var make = new Method("Make", At(new SimpleTypeReference("Engine.Timer") { Entity = Timer }, 5, 36, 47));
			make.Parameters.Add(new ParameterDeclaration("previous", At(new SimpleTypeReference("Timer") { Entity = Timer }, 5, 26, 30)));
			// Both locals are Timer-typed, but only pause writes the type; later gets it from a
			// constructor call.
			make.Locals.Add(TimerLocal("pause", 6));
			make.Locals.Add(TimerLocal("later", 7));
			// Engine spans 17-22 and the reference sits at Timer, 24-28; the whole Engine.Timer
			// becomes Clock.
			var qualified = new MemberReferenceExpression(At(new ReferenceExpression("Engine"), 7, 17, 22), "Timer") { Entity = TimerConstructor };
			make.Body.Add(new Statement(new MethodInvocationExpression(At(qualified, 7, 24, 28))));
			make.Body.Add(new Statement(new MethodInvocationExpression(At(new ReferenceExpression("Timer") { Entity = TimerConstructor }, 8, 9, 13))));
			var valueTypeInstantiation = At(new ReferenceExpression("Timer") { Entity = BuiltinFunction.Eval }, 9, 9, 13);
			make.Body.Add(new Statement(new MethodInvocationExpression(valueTypeInstantiation, new ReferenceExpression("initialized"), new ReferenceExpression("value") { ExpressionType = Timer })));
			// With no end location, Wait's return type leaves its line unchanged.
			var inferred = new SimpleTypeReference("Timer") { Entity = Timer, LexicalInfo = new LexicalInfo(File, 10, 9) };
			var mover = new ClassDefinition("Mover");
			mover.Members.Add(new Field("timer", At(new SimpleTypeReference("Timer") { Entity = Timer }, 4, 14, 18)));
			mover.Members.Add(make);
			mover.Members.Add(new Method("Wait", inferred));

			var updated = Update(Header + "\ttimer as Timer\n\tdef Make(previous as Timer) as Engine.Timer:\n\t\tpause as Timer\n\t\tlater = Engine.Timer()\n\t\tTimer()\n\t\tTimer()\n\tdef Wait():\n", mover);

			Assert.Equal(Header + "\ttimer as Clock\n\tdef Make(previous as Clock) as Clock:\n\t\tpause as Clock\n\t\tlater = Clock()\n\t\tClock()\n\t\tClock()\n\tdef Wait():\n", updated);
		}

		[Fact]
		public void AddComponentWithAKnownTypeNameBecomesGenericAndAnyOtherGoesThroughTheRuntimeHelper()
		{
			var thingConstructor = new ExternalConstructor(typeof(Thing).GetConstructor(Type.EmptyTypes));
			// Thing() spans columns 9 to 15, so the receiver is copied whole into the helper call.
			var newThing = At(new MethodInvocationExpression(At(new ReferenceExpression("Thing") { Entity = thingConstructor }, 7, 9, 13)), 7, 9, 15);
			var start = new Method("Start", new SimpleTypeReference("void"));
			start.Body.Add(new Statement(AddComponent(Thing(5), 15, new StringLiteralExpression("Body"), 34)));
			// A string variable names no type, so the helper takes the receiver first and the
			// call's file(line,column), here Mover.boo(6,9), as a string.
			start.Body.Add(new Statement(AddComponent(Thing(6), 15, At(new ReferenceExpression("kind"), 6, 28, 31), 32)));
			start.Body.Add(new Statement(AddComponent(newThing, 17, At(new ReferenceExpression("kind"), 7, 30, 33), 34)));
			var mover = new ClassDefinition("Mover");
			mover.Members.Add(start);

			var updated = Update(Header + "\tdef Start(thing as Thing, kind as string):\n\t\tthing.AddComponent(\"Body\")\n\t\tthing.AddComponent(kind)\n\t\tThing().AddComponent(kind)\n", mover);

			Assert.Equal(Header + "\tdef Start(thing as Thing, kind as string):\n\t\tthing.AddComponent[of Body]()\n" +
				"\t\tEngine.UpdaterRuntimeHelper.AddComponent(thing, \"Mover.boo(6,9)\", kind)\n" +
				"\t\tEngine.UpdaterRuntimeHelper.AddComponent(Thing(), \"Mover.boo(7,9)\", kind)\n", updated);
		}

		[Fact]
		public void TypeNameLiteralResolvesToTheUnitsOwnClassFirstAndToNothingWhereNoTypeHasIt()
		{
			var start = new Method("Start", new SimpleTypeReference("void"));
			start.Body.Add(new Statement(AddComponent(Thing(5), 15, new StringLiteralExpression("Body"), 34)));
			// Nothing names no type, so the literal goes to the helper unchanged.
			start.Body.Add(new Statement(AddComponent(Thing(6), 15, At(new StringLiteralExpression("Nothing"), 6, 28, 36), 37)));
			var mover = new ClassDefinition("Mover");
			mover.Members.Add(start);
			var body = new ClassDefinition("Body");
			// Giving the unit's own Body an entity makes the literal resolve to it before any
			// engine type.
			body.Entity = new AbstractInternalType(body);

			var updated = Update(Header + "\tdef Start(thing as Thing):\n\t\tthing.AddComponent(\"Body\")\n\t\tthing.AddComponent(\"Nothing\")\nclass Body:\n", mover, body);

			// Engine's Body would be written Engine.Body, as a class of that name is in scope.
			Assert.Equal(Header + "\tdef Start(thing as Thing):\n\t\tthing.AddComponent[of Body]()\n" +
				"\t\tEngine.UpdaterRuntimeHelper.AddComponent(thing, \"Mover.boo(6,9)\", \"Nothing\")\nclass Body:\n", updated);
		}

		/// <summary>
		/// Puts the types in one module, possibly without namespace, that imports Engine, inside a
		/// new compile unit.
		/// </summary>
		internal static CompileUnit Unit(NamespaceDeclaration @namespace, params TypeDefinition[] types)
		{
			var module = new Module(@namespace);
			module.Imports.Add(new Import("Engine"));
			foreach (var type in types)
				module.Members.Add(type);
			var unit = new CompileUnit();
			unit.Modules.Add(module);
			return unit;
		}

		private static string Update(string script, params TypeDefinition[] types)
		{
			// Tab size 4 matches the columns given to At.
			var updater = new BooUpdater(new Example.Program.Configuration(), 4, new[] { typeof(Thing).Assembly });
			return updater.Update(Unit(null, types), new Dictionary<string, string> { { File, script } })[File];
		}

		private static Local TimerLocal(string name, int line)
		{
			// The node covers only the name, column 9 through 8 + length, e.g. pause gives 9..13.
			var local = At(new Local(name), line, 9, 8 + name.Length);
			local.Entity = new InternalLocal(local, Timer);
			return local;
		}

		private static ReferenceExpression Thing(int line)
		{
			return At(new ReferenceExpression("thing"), line, 9, 13);
		}

		private static MethodInvocationExpression AddComponent(Expression receiver, int column, Expression argument, int endColumn)
		{
			// The line comes from the receiver, so the receiver must be placed with At first.
			int line = receiver.LexicalInfo.Line;
			var target = new MemberReferenceExpression(receiver, "AddComponent") { Entity = new ExternalMethod(typeof(Thing).GetMethod("AddComponent")) };
			// AddComponent has 12 characters, so it ends at column + 11, e.g. 15..26; the whole
			// call starts at 9 and ends on its closing parenthesis.
			return At(new MethodInvocationExpression(At(target, line, column, column + 11), argument), line, 9, endColumn);
		}

		private static T At<T>(T node, int line, int column, int endColumn) where T : Node
		{
			// End columns are inclusive and lie on the start line.
			node.LexicalInfo = new LexicalInfo(File, line, column);
			node.EndSourceLocation = new SourceLocation(line, endColumn);
			return node;
		}
	}
}
