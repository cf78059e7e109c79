/*
 * Runs four independent demonstrations in turn, each printing its results to the console. They
 * cover an in-memory folder chain with its metadata, a factory fed by a container that creates
 * objects by reflection, and mock builders with random-value helpers. The last builds three
 * methods as hand-made intermediate representation and runs every rule of the rule assembly over
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Beaker.FileSystem;
using Beaker.FileSystem.InMemory;
using Beaker.Injection;
using Beaker.Specs;

using CodeAnalysis.ExtendedRuleSet;
using Microsoft.VisualStudio.CodeAnalysis.Phoenix.Extensibility;
using Phx;
using Phx.Common;
using Phx.Graphs;
using Phx.IR;
using Phx.Symbols;
using Phx.Types;
using Type = System.Type;

namespace Beaker.Examples
{
    /// <summary>
    /// One short example per part, each printing what it computed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            FileSystemExample();
            InjectionExample();
            SpecsExample();
            RuleExample();
        }

        #region Beaker.FileSystem.InMemory

        private static void FileSystemExample()
        {
            // A null parent makes this the root; a and b then chain below it as r, a, b.
            var root = new InMemoryFolder(null, "r");
            var a = new InMemoryFolder(root, "a");
            var b = new InMemoryFolder(a, "b");
            PrintEntry(root, root.GetMetadata());
            PrintEntry(a, a.GetMetadata());
            // CancellationToken.None never asks to cancel; .Result blocks until the task ends and
            // throws AggregateException if it faulted.
            PrintEntry(b, b.GetMetadataAsync(CancellationToken.None).Result);
        }

        private static void PrintEntry(IFileSystemEntry entry, IFileSystemEntryMetadata metadata)
        {
            // {0} prints the entry through its ToString; a root's null ParentFolder prints as
            // (root).
            Console.WriteLine("{0}: parent {1}, created {2:O}, written {3:O}, read-only {4}, hidden {5}",
                entry, entry.ParentFolder == null ? "(root)" : entry.ParentFolder.Name,
                metadata.CreationTime, metadata.LastWriteTime, metadata.IsReadOnly, metadata.IsHidden);
        }

        #endregion

        #region Beaker.Injection

        /// <summary>
        /// The query container a DI back-end adapter would hand in: it creates a new instance of
        /// each requested type.
        /// </summary>
        private sealed class NewInstanceContainer : IQueryContainer
        {
            public TService GetInstance<TService>() where TService : class
            {
                return (TService)GetInstance(typeof(TService));
            }

            public object GetInstance(Type serviceType)
            {
                // Needs a public parameterless constructor on the type, otherwise Activator
                // throws; each call returns a new object.
                return Activator.CreateInstance(serviceType);
            }

            public IEnumerable<TService> GetAllInstances<TService>()
            {
                // The iterator yields exactly one new instance, created only when the sequence is
                // enumerated, and again on each enumeration.
                yield return (TService)GetInstance(typeof(TService));
            }

            public IEnumerable<object> GetAllInstances(Type serviceType)
            {
                yield return GetInstance(serviceType);
            }
        }

        private static void InjectionExample()
        {
            var factory = new Factory<List<string>>(new NewInstanceContainer());
            var first = factory.Create();
            var second = factory.Create();
            Console.WriteLine("Factory.Create twice: {0}, same instance: {1}", first.GetType().Name, ReferenceEquals(first, second));
        }

        #endregion

        #region Beaker.Specs

        public interface IGreeter
        {
            string Greet(string name);

            string Title { get; }
        }

        private sealed class GreeterBuilder : MockBuilder<IGreeter>
        {
            protected override void BuildMock(Moq.Mock<IGreeter> mock)
            {
                // Only Greet is set up: any string argument returns "Hello " followed by it, so
                // Greet("Ann") yields "Hello Ann".
                mock.Setup(g => g.Greet(Moq.It.IsAny<string>())).Returns<string>(name => "Hello " + name);
            }
        }

        private static void SpecsExample()
        {
            IBuilder builder = new GreeterBuilder();
            var greeter = (IGreeter)builder.Build();
            Console.WriteLine("Built mock greets: {0}", greeter.Greet("Ann"));

            var count = 0;
            // The lambda raises the captured count before building each list, so the first element
            // shows how many times it has run.
            var factory = new FactoryMockBuilder<List<int>>().WithCreateInstance(() => new List<int> { ++count }).Build();
            // Arguments are evaluated left to right, so the first Create call runs before the
            // second; == on the interface compares references.
            Console.WriteLine("Mocked factory: {0}, {1}; fixed: {2}", factory.Create()[0], factory.Create()[0], greeter.AsMockFactory().Create() == greeter);

            Console.WriteLine("Property name: {0}", Reflect.GetPropertyName((IGreeter g) => g.Title));

            var some = new Some();
            Console.WriteLine("Some: {0:d}, {1}, {2}, {3}, {4}, {5} chars", some.Date(), some.Time(), some.Byte(),
                some.Int32(1, 10), some.Enum(DayOfWeek.Sunday), some.String(4, 8).Length);
        }

        #endregion

        #region CodeAnalysis.ExtendedRuleSet

        private static readonly AggregateType Sample = new AggregateType("Examples.Sample", null, true);
        private static readonly AggregateType Int32Type = new AggregateType("System.Int32", null, true);
        /// <summary>
        /// The string parameter is typed as a pointer to String, so reading Length is a memory
        /// operand with the parameter as its base.
        /// </summary>
        private static readonly PointerType StringPointer = new PointerType(new AggregateType("System.String", null, true));

        /// <summary>
        /// The IR of a public static method Sample.name(string text) whose entry block is returned.
        /// </summary>
        private static FunctionUnit NewTextMethod(string name, out BasicBlock entry)
        {
            // Declares one parameter, text, of the string pointer type, returning Int32; entry is
            // the first block of the unit's flow graph.
            var unit = new FunctionUnit(new FunctionSymbol(Sample, name, Access.Public, false, Int32Type, new ParameterSymbol("text", StringPointer)));
            entry = unit.FlowGraph.BasicBlocks.First();
            return unit;
        }

        /// <summary>
        /// Appends "length = value.Length; return length;" at the line.
        /// </summary>
        private static void AppendReturnLength(BasicBlock block, uint line, Operand value)
        {
            // The Length read is a MemoryOperand over value, whose IsHazardousIfNull is true;
            // warnings take this instruction's line and column.
            block.Append(line, 20, new Instruction(Opcode.Assign, new VariableOperand(new LocalVariableSymbol("length"), Int32Type),
                new MemoryOperand(value, Int32Type)));
            block.Append(line, 13, new Instruction(Opcode.ExitFunction, null));
        }

        private static void RuleExample()
        {
            // int Unchecked(string text) { return text.Length; }
            BasicBlock entry;
            FunctionUnit uncheckedMethod = NewTextMethod("Unchecked", out entry);
            AppendReturnLength(entry, 3, uncheckedMethod.Parameter(0).Use());

            // int Checked(string text) { Contract.Requires<ArgumentNullException>(text != null); return text.Length; }
            // as rewritten by Code Contracts, with the runtime's generic Requires it adds to the assembly.
            var requires = new FunctionSymbol(new AggregateType("System.Diagnostics.Contracts.__ContractsRuntime", null, false), "Requires",
                Access.Internal, false, new Phx.Types.Type("void"), new ParameterSymbol("condition", new AggregateType("System.Boolean", null, true)));
            var requiresUnit = new FunctionUnit(requires);
            // Requires gets a body of a single exit, so it can be handed to the runner as a unit
            // of its own.
            requiresUnit.FlowGraph.BasicBlocks.First().Append(0, 0, new Instruction(Opcode.ExitFunction, null));
            var requiresArgumentNull = requires.Instantiate(new PointerType(new AggregateType("System.ArgumentNullException", null, true)));
            FunctionUnit checkedMethod = NewTextMethod("Checked", out entry);
            var condition = new VariableOperand(new LocalVariableSymbol("condition"), Phx.Types.Type.ConditionCode);
            // Sets condition to text != null, the zero of the null pointer type printing as null;
            // the call's condition.Use() links back here.
            entry.Append(8, 13, new CompareInstruction("NE", condition, checkedMethod.Parameter(0).Use(), new ImmediateOperand(0, Phx.Types.Type.NullPointer)));
            // true marks exception flow, so reaching the block after the call means Requires
            // returned and the condition held.
            entry.Append(8, 13, new CallInstruction(requiresArgumentNull, true, null, condition.Use()));
            // The dereference goes in a new block reached only from entry, so every path to it
            // passes the call.
            BasicBlock afterRequires = checkedMethod.FlowGraph.AddBlock();
            entry.Successors.Add(afterRequires);
            AppendReturnLength(afterRequires, 9, checkedMethod.Parameter(0).Use());

            // int Copied(string text) { string copy = text; return copy.Length; }
            FunctionUnit copiedMethod = NewTextMethod("Copied", out entry);
            var copy = new VariableOperand(new LocalVariableSymbol("copy"), StringPointer);
            entry.Append(14, 13, new Instruction(Opcode.Assign, copy, copiedMethod.Parameter(0).Use()));
            AppendReturnLength(entry, 15, copy.Use());

            // requiresUnit is passed too; the runner runs tasks that write per-call-node values
            // over all units before tasks that read them.
            foreach (ViolationMessage warning in RuleRunner.Run(typeof(ExtendedRulesCategory).Assembly, uncheckedMethod, requiresUnit, checkedMethod, copiedMethod))
            {
                Console.WriteLine("{0} line {1}: {2} (MessageId {3})", warning.RuleId, warning.LineNumber, warning.Text, warning.MessageId);
            }
        }

        #endregion
    }
}
