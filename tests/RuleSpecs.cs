/*
 * Tests the Extended.Rules.CA1062cc rule by building Phoenix IR by hand for methods of
 * Tests.Sample and running it through RuleRunner. FunctionUnitBuilder appends instructions to its
 * current Block and starts a new successor block after a call that has exception flow. It finishes
 * each unit with an ExitFunction instruction. Each test builds one or more units, runs them
 * together in one Run, and asserts on the rule id, line, message id and text of the warnings. When
 * callee units such as Check or Requires are run with their callers, the rule can use what the
 * callee proves about its parameters.
 */
using System.Collections.Generic;
using System.Linq;

using Beaker.Specs;
using CodeAnalysis.ExtendedRuleSet;

using FluentAssertions;
using Microsoft.VisualStudio.CodeAnalysis.Phoenix.Extensibility;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Phx;
using Phx.Common;
using Phx.Graphs;
using Phx.IR;
using Phx.Lattices;
using Phx.Symbols;
using Phx.Types;

namespace Beaker.Tests
{
	/// <summary>
	/// Builds the IR of a method of Tests.Sample, block by block; a call with exception flow ends
	/// its block.
	/// </summary>
	public sealed class FunctionUnitBuilder : Builder<FunctionUnit>
	{
		/// <summary>
		/// Shared type symbols: Sample declares the methods built by name, and StringPointer is the
		/// type Text gives each parameter, so those parameters are pointers that Dereference can
		/// use.
		/// </summary>
		public static readonly AggregateType Sample = new AggregateType("Tests.Sample", null, true);
		public static readonly AggregateType Int32 = new AggregateType("System.Int32", null, true);
		public static readonly PointerType StringPointer = new PointerType(new AggregateType("System.String", null, true));
		public static readonly Type Void = new Type("void");

		private readonly FunctionUnit _unit;
		/// <summary>
		/// Counter for Temporary names; the pre-increment makes the first temporary t1, then t2, so
		/// names are unique within one builder.
		/// </summary>
		private int _temporaries;

		public FunctionUnitBuilder(FunctionSymbol functionSymbol)
		{
			_unit = new FunctionUnit(functionSymbol);
			// Appends go to the first block of the new unit's flow graph until Call or a test
			// moves Block.
			Block = _unit.FlowGraph.BasicBlocks.First();
		}

		/// <summary>
		/// Builds a method on Sample returning Int32 whose parameters are all string pointers named
		/// by parameterNames, e.g. ("M", Access.Public, "s") gives M with one parameter s.
		/// </summary>
		public FunctionUnitBuilder(string name, Access access, params string[] parameterNames)
			: this(new FunctionSymbol(Sample, name, access, false, Int32, parameterNames.Select(Text).ToArray()))
		{
		}

		/// <summary>
		/// Current insertion block; tests set it directly to build branching graphs with NewBlock.
		/// </summary>
		public BasicBlock Block { get; set; }

		public static ParameterSymbol Text(string name)
		{
			return new ParameterSymbol(name, StringPointer);
		}

		public VariableOperand Parameter(int index)
		{
			// Index counts from 0 over the symbol's parameters, so in a method with an explicit
			// this parameter, index 1 is the first named one.
			return _unit.Parameter(index).Use();
		}

		public VariableOperand Temporary(Type type)
		{
			return new VariableOperand(new LocalVariableSymbol("t" + ++_temporaries), type);
		}

		public BasicBlock NewBlock(params BasicBlock[] predecessors)
		{
			// Edges come only from the given predecessors, and Block is left unchanged, so callers
			// assign the new block to Block themselves.
			var block = _unit.FlowGraph.AddBlock();
			foreach (var predecessor in predecessors)
				predecessor.Successors.Add(block);
			return block;
		}

		public void Append(uint line, Instruction instruction)
		{
			Block.Append(line, 9, instruction);
		}

		/// <summary>Appends "t = pointer.Length" and returns the dereference.</summary>
		public MemoryOperand Dereference(uint line, Operand pointer)
		{
			// The memory operand is returned so a test can set its NullState, as
			// OperandProvenNonNullIsNotReported does; the temporary that receives the value is
			// never read.
			var memory = new MemoryOperand(pointer, Int32);
			Append(line, new Instruction(Opcode.Assign, Temporary(Int32), memory));
			return memory;
		}

		public void Call(uint line, FunctionSymbol callee, bool hasExceptionFlow, params Operand[] arguments)
		{
			// With exception flow, later instructions go into a new successor of the call's block;
			// without it, the call and what follows share one block, which the tests use to tell
			// the two cases apart.
			Append(line, new CallInstruction(callee, hasExceptionFlow, null, arguments));
			if (hasExceptionFlow)
				Block = NewBlock(Block);
		}

		public FunctionUnit Exit(params Operand[] values)
		{
			// Exit appends to the current Block and hands back the unit, so nothing should be
			// appended after it; Build is Exit with no values.
			Append(99, new Instruction(Opcode.ExitFunction, null, values));
			return _unit;
		}

		public override FunctionUnit Build()
		{
			return Exit();
		}
	}

	[TestClass]
	public class ValidateArgumentsOfPublicMethodsSpecs
	{
		private static readonly AggregateType ArgumentNullException = new AggregateType("System.ArgumentNullException", null, true);

		/// <summary>
		/// All units are analysed in one run, which lets a caller's call be resolved against a
		/// callee unit passed alongside it.
		/// </summary>
		private static IList<ViolationMessage> Run(params FunctionUnit[] functionUnits)
		{
			return RuleRunner.Run(typeof(ExtendedRulesCategory).Assembly, functionUnits);
		}

		private static FunctionUnitBuilder DereferencingAfterCall(FunctionSymbol callee, bool hasExceptionFlow = true)
		{
			var method = new FunctionUnitBuilder("M", Access.Public, "s");
			method.Call(3, callee, hasExceptionFlow, method.Parameter(0));
			method.Dereference(4, method.Parameter(0));
			return method;
		}

		/// <summary>
		/// An internal void Guard whose one parameter, value, carries the given attributes; it
		/// serves as the validating callee.
		/// </summary>
		private static FunctionSymbol Guard(params AttributeSymbol[] attributes)
		{
			return new FunctionSymbol(FunctionUnitBuilder.Sample, "Guard", Access.Internal, false, FunctionUnitBuilder.Void,
				new ParameterSymbol("value", FunctionUnitBuilder.StringPointer, false, attributes));
		}

		private static AttributeSymbol ValidatedNotNull()
		{
			// The tests expect this attribute to mark the parameter as validated, even though its
			// namespace is Other and its name is all lower case.
			return new AttributeSymbol(new AggregateType("Other.validatednotnullattribute", null, false));
		}

		[TestMethod]
		public void EachParameterDereferencedUnvalidatedIsReportedOnceAtItsFirstDereference()
		{
			// this is an explicit first parameter, so Parameter(1) is a and Parameter(2) is b.
			var thisPointer = new ParameterSymbol("this", new PointerType(FunctionUnitBuilder.Sample));
			var method = new FunctionUnitBuilder(new FunctionSymbol(FunctionUnitBuilder.Sample, "M", Access.Public, true,
				FunctionUnitBuilder.Int32, thisPointer, FunctionUnitBuilder.Text("a"), FunctionUnitBuilder.Text("b")));
			method.Dereference(5, method.Parameter(1));
			method.Dereference(4, method.Parameter(1));
			var copy = new VariableOperand(new LocalVariableSymbol("copy"), FunctionUnitBuilder.StringPointer);
			method.Append(6, new Instruction(Opcode.Assign, copy, method.Parameter(2)));
			method.Dereference(7, copy.Use());

			var warnings = Run(method.Build());

			warnings.Should().OnlyContain(warning => warning.RuleId == "Extended.Rules.CA1062cc");
			warnings.Select(warning => warning.LineNumber + " " + warning.MessageId + " " + warning.Text).Should().BeEquivalentTo(
				"4 0 In externally visible method Tests.Sample::M, validate parameter 'a' before using it.",
				"7 1 In externally visible method Tests.Sample::M, validate local variable 'copy', which was reassigned from parameter 'b', before using it.");
		}

		[TestMethod]
		public void ValidatingCallsClearTheDereferencesTheyDominate()
		{
			Run(DereferencingAfterCall(Guard(ValidatedNotNull())).Build()).Should().BeEmpty();

			var exception = new AggregateType("System.Exception", null, true);
			var serializationInfo = new PointerType(new AggregateType("System.Runtime.Serialization.SerializationInfo", null, true));
			var streamingContext = new AggregateType("System.Runtime.Serialization.StreamingContext", null, true);
			// An override of GetObjectData that forwards info to Exception.GetObjectData before
			// dereferencing it is also expected to produce no warning.
			var getObjectData = new FunctionUnitBuilder(new FunctionSymbol(new AggregateType("Tests.SampleException", exception, true),
				"GetObjectData", Access.Public, true, FunctionUnitBuilder.Void, new ParameterSymbol("this", exception),
				new ParameterSymbol("info", serializationInfo), new ParameterSymbol("context", streamingContext)));
			getObjectData.Call(3, new FunctionSymbol(exception, "GetObjectData", Access.Public, true, FunctionUnitBuilder.Void,
				new ParameterSymbol("this", exception), new ParameterSymbol("info", serializationInfo),
				new ParameterSymbol("context", streamingContext)), true, getObjectData.Parameter(0), getObjectData.Parameter(1), getObjectData.Parameter(2));
			getObjectData.Dereference(4, getObjectData.Parameter(1));
			Run(getObjectData.Build()).Should().BeEmpty();
		}

		[TestMethod]
		public void CalleeSummaryValidatesTheParametersItProvesNonNullAtExit()
		{
			// The callee hands back its parameter with the given NullState: with Yes the caller's
			// dereference after the call is cleared, and with Maybe it is still reported once.
			foreach (var state in new[] { YesNoMaybe.Yes, YesNoMaybe.Maybe })
			{
				var callee = new FunctionUnitBuilder("Check", Access.Internal, "value");
				var value = callee.Parameter(0);
				// The NullState on the operand given to Exit stands for what Check proves about
				// value when it returns.
				value.NullState = state;
				var calleeUnit = callee.Exit(value);

				Run(calleeUnit, DereferencingAfterCall(calleeUnit.FunctionSymbol).Build()).Should().HaveCount(state == YesNoMaybe.Yes ? 0 : 1);
			}
		}

		[TestMethod]
		public void CodeContractsRequiresOfArgumentNullExceptionClearsAllDereferences()
		{
			var requires = new FunctionSymbol(new AggregateType("System.Diagnostics.Contracts.__ContractsRuntime", null, false), "Requires",
				Access.Internal, false, FunctionUnitBuilder.Void, new ParameterSymbol("condition", new AggregateType("System.Boolean", null, true)));
			var requiresUnit = new FunctionUnitBuilder(requires).Build();
			// Instantiating Requires with ArgumentNullException gives the
			// Requires<ArgumentNullException> form that the rule is expected to treat as
			// validation.
			var requiresArgumentNull = requires.Instantiate(new PointerType(ArgumentNullException));

			// Contract.Requires<ArgumentNullException>(s != null), after a first dereference.
			var notNull = new FunctionUnitBuilder("M", Access.Public, "s");
			// This dereference comes before the Requires, yet no warning is expected, so this form
			// clears every dereference of s, not only those after it.
			notNull.Dereference(2, notNull.Parameter(0));
			var condition = notNull.Temporary(Type.ConditionCode);
			// Compares s with a null immediate, so the condition passed to Requires is s != null.
			notNull.Append(3, new CompareInstruction("NE", condition, notNull.Parameter(0), new ImmediateOperand(0, Type.NullPointer)));
			notNull.Call(3, requiresArgumentNull, true, condition.Use());
			notNull.Dereference(4, notNull.Parameter(0));

			// Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(s)).
			var isNullOrEmpty = new FunctionSymbol(new AggregateType("System.String", null, true), "IsNullOrEmpty", Access.Public, false,
				new AggregateType("System.Boolean", null, true), FunctionUnitBuilder.Text("value"));
			var notEmpty = new FunctionUnitBuilder("N", Access.Public, "s");
			var isEmpty = notEmpty.Temporary(Type.ConditionCode);
			notEmpty.Append(3, new CallInstruction(isNullOrEmpty, false, isEmpty, notEmpty.Parameter(0)));
			var compare = notEmpty.Temporary(Type.ConditionCode);
			// The IsNullOrEmpty result is compared with zero and then copied into an Int32
			// temporary, so the negated condition reaches Requires only through these assignments.
			notEmpty.Append(3, new CompareInstruction("EQ", compare, isEmpty.Use(), new ImmediateOperand(0, Type.ConditionCode)));
			var negated = notEmpty.Temporary(FunctionUnitBuilder.Int32);
			notEmpty.Append(3, new Instruction(Opcode.Assign, negated, compare.Use()));
			notEmpty.Call(3, requiresArgumentNull, true, negated.Use());
			notEmpty.Dereference(4, notEmpty.Parameter(0));

			// The empty Requires unit runs alongside both methods, and neither method is expected
			// to produce a warning.
			Run(requiresUnit, notNull.Build(), notEmpty.Build()).Should().BeEmpty();
		}

		[TestMethod]
		public void ValidationThatIsNotDominatingOrHasNoExceptionFlowIsIgnored()
		{
			var method = new FunctionUnitBuilder("M", Access.Public, "s");
			var entry = method.Block;
			method.Block = method.NewBlock(entry);
			method.Call(3, Guard(ValidatedNotNull()), true, method.Parameter(0));
			method.Block = method.NewBlock(method.Block, entry);
			method.Dereference(5, method.Parameter(0));

			Run(method.Build()).Should().ContainSingle().Which.LineNumber.Should().Be(5);
			// Same shape as the clearing case but without exception flow, so the call and the
			// dereference share one block and one warning is expected.
			Run(DereferencingAfterCall(Guard(ValidatedNotNull()), false).Build()).Should().ContainSingle();
		}

		[TestMethod]
		public void OperandProvenNonNullIsNotReported()
		{
			var method = new FunctionUnitBuilder("M", Access.Public, "s");
			// Setting NullState Yes on the dereferenced operand marks s as proven non-null at that
			// point.
			method.Dereference(3, method.Parameter(0)).NullState = YesNoMaybe.Yes;

			Run(method.Build()).Should().BeEmpty();
		}

		[TestMethod]
		public void FunctionsNotCallableFromOutsideTheAssemblyAreSkipped()
		{
			// An internal method on a visible type, and a public method on Tests.Hidden, which is
			// built with false where visible types use true; neither is expected to produce a
			// warning.
			var internalMethod = new FunctionUnitBuilder("M", Access.Internal, "s");
			internalMethod.Dereference(3, internalMethod.Parameter(0));
			var internalType = new AggregateType("Tests.Hidden", null, false);
			var methodOfInternalType = new FunctionUnitBuilder(new FunctionSymbol(internalType, "M", Access.Public, false,
				FunctionUnitBuilder.Int32, FunctionUnitBuilder.Text("s")));
			methodOfInternalType.Dereference(3, methodOfInternalType.Parameter(0));

			Run(internalMethod.Build(), methodOfInternalType.Build()).Should().BeEmpty();
		}
	}
}
