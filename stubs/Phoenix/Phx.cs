// Stand-in for the Code Analysis Phoenix engine (Phx): the function unit of the hand-built IR and
// the target architecture's condition codes.
using System.Collections.Generic;
using System.Linq;
using Phx.Common;
using Phx.Graphs;
using Phx.IR;
using Phx.Symbols;

namespace Phx
{
    /// <summary>
    /// A unit of compilation, compiled for one architecture.
    /// </summary>
    public abstract class Unit
    {
        public Architecture Architecture
        {
            get { return Architecture.Msil; }
        }
    }

    /// <summary>
    /// A function and its IR: a flow graph whose entry block starts with the instruction that
    /// defines the incoming value of each parameter.
    /// </summary>
    public sealed class FunctionUnit : Unit
    {
        private readonly Instruction m_enterInstruction;

        public FunctionUnit(FunctionSymbol functionSymbol)
        {
            FunctionSymbol = functionSymbol;
            FlowGraph = new Graph(this);
            m_enterInstruction = new Instruction(Opcode.EnterFunction, null);
            foreach (var parameter in functionSymbol.FunctionType.Parameters)
            {
                m_enterInstruction.AddDestination(new VariableOperand(parameter.Symbol, parameter.Type));
            }
            FlowGraph.AddBlock().Append(0, 0, m_enterInstruction);
        }

        public FunctionSymbol FunctionSymbol { get; private set; }

        public Graph FlowGraph { get; private set; }

        /// <summary>
        /// The instructions of all blocks, in the order the blocks were added.
        /// </summary>
        public IEnumerable<Instruction> Instructions
        {
            get { return FlowGraph.BasicBlocks.SelectMany(block => block.Instructions); }
        }

        public Instruction LastExitInstruction
        {
            get { return Instructions.LastOrDefault(instruction => instruction.Opcode == Opcode.ExitFunction); }
        }

        /// <summary>
        /// The incoming value of the parameter at the index, the this pointer counting.
        /// </summary>
        public VariableOperand Parameter(int index)
        {
            return (VariableOperand)m_enterInstruction.DestinationOperands[index];
        }
    }

    public sealed class Architecture
    {
        internal static readonly Architecture Msil = new Architecture();

        private readonly ConditionCodeEntries m_conditionCodeEntries = new ConditionCodeEntries();

        public ConditionCodeEntries ConditionCodeEntries
        {
            get { return m_conditionCodeEntries; }
        }
    }

    /// <summary>
    /// The architecture's table of condition codes.
    /// </summary>
    public sealed class ConditionCodeEntries
    {
        public string Get(ConditionCode conditionCode)
        {
            return conditionCode.Mnemonic;
        }
    }

    /// <summary>
    /// The condition a compare tests, such as "EQ" or "NE", in the unit that holds the compare.
    /// </summary>
    public sealed class ConditionCode
    {
        internal ConditionCode(Unit unit, string mnemonic)
        {
            Unit = unit;
            Mnemonic = mnemonic;
        }

        public Unit Unit { get; private set; }

        internal string Mnemonic { get; private set; }
    }
}
