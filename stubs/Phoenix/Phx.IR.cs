// Stand-in for the Code Analysis Phoenix engine (Phx.IR): instructions and operands, built by hand
// where the engine reads them from MSIL. What the engine derives from them is computed here from
// that data.
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.CodeAnalysis.Phoenix.Utilities;
using Phx.Common;
using Phx.Graphs;
using Phx.Lattices;
using Phx.Symbols;
using Phx.Types;

namespace Phx.IR
{
    public enum InstructionKind
    {
        Value,
        Call,
        Branch
    }

    /// <summary>
    /// An instruction: its opcode, the operands it defines and reads, its block, and its source
    /// line and column.
    /// </summary>
    public class Instruction
    {
        private readonly List<Operand> m_destinationOperands = new List<Operand>();
        private readonly List<Operand> m_sourceOperands = new List<Operand>();
        private uint m_lineNumber;
        private int m_columnNumber;

        /// <param name="destinationOperand">The variable it defines, or null.</param>
        public Instruction(Opcode opcode, VariableOperand destinationOperand, params Operand[] sourceOperands)
        {
            Opcode = opcode;
            if (destinationOperand != null)
            {
                AddDestination(destinationOperand);
            }
            foreach (Operand operand in sourceOperands)
            {
                operand.Instruction = this;
                m_sourceOperands.Add(operand);
            }
        }

        public Opcode Opcode { get; private set; }

        public virtual InstructionKind InstructionKind
        {
            get { return InstructionKind.Value; }
        }

        public BasicBlock BasicBlock { get; private set; }

        public IList<Operand> SourceOperands
        {
            get { return m_sourceOperands; }
        }

        public IList<Operand> DestinationOperands
        {
            get { return m_destinationOperands; }
        }

        /// <summary>
        /// The sources that carry data, which for a call leaves out the function operand.
        /// </summary>
        public virtual IEnumerable<Operand> DataflowSourceOperands
        {
            get { return m_sourceOperands; }
        }

        public Operand SourceOperand1
        {
            get { return m_sourceOperands[0]; }
        }

        public Operand SourceOperand2
        {
            get { return m_sourceOperands[1]; }
        }

        /// <summary>
        /// The instruction that defines the condition code this one reads, or null.
        /// </summary>
        public Instruction ConditionDefinitionInstruction
        {
            get
            {
                return m_sourceOperands.Where(operand => operand.Type.IsConditionCode)
                    .Select(operand => operand.DefinitionInstruction)
                    .FirstOrDefault(instruction => instruction != null);
            }
        }

        public bool IsEnterFunction
        {
            get { return Opcode == Opcode.EnterFunction; }
        }

        public CompareInstruction AsCompareInstruction
        {
            get { return this as CompareInstruction; }
        }

        public CallInstruction AsCallInstruction
        {
            get { return this as CallInstruction; }
        }

        public uint GetLineNumber()
        {
            return m_lineNumber;
        }

        public int GetColumnNumber()
        {
            return m_columnNumber;
        }

        internal void AddDestination(VariableOperand operand)
        {
            operand.Instruction = this;
            m_destinationOperands.Add(operand);
        }

        internal void Place(BasicBlock block, uint lineNumber, int columnNumber)
        {
            BasicBlock = block;
            m_lineNumber = lineNumber;
            m_columnNumber = columnNumber;
        }
    }

    /// <summary>
    /// A call: its first source is the function operand, the arguments follow.
    /// </summary>
    public sealed class CallInstruction : Instruction
    {
        /// <param name="hasExceptionFlow">Whether the call can throw to a handler or out of the function, so that normal flow after it shows it returned.</param>
        public CallInstruction(FunctionSymbol functionSymbol, bool hasExceptionFlow, VariableOperand destinationOperand,
            params Operand[] argumentOperands)
            : base(Opcode.Call, destinationOperand, new[] { new FunctionOperand(functionSymbol) }.Concat(argumentOperands).ToArray())
        {
            FunctionSymbol = functionSymbol;
            HasExceptionFlow = hasExceptionFlow;
        }

        public FunctionSymbol FunctionSymbol { get; private set; }

        public bool HasExceptionFlow { get; private set; }

        public override InstructionKind InstructionKind
        {
            get { return InstructionKind.Call; }
        }

        public override IEnumerable<Operand> DataflowSourceOperands
        {
            get { return SourceOperands.Skip(1); }
        }

        /// <summary>
        /// Each argument with the callee's parameter it is passed to.
        /// </summary>
        public IEnumerable<ArgumentWithParameter> ArgumentsWithParameters
        {
            get
            {
                return DataflowSourceOperands.Zip(FunctionSymbol.FunctionType.Parameters,
                    (argument, parameter) => new ArgumentWithParameter(argument, parameter, parameter.Symbol));
            }
        }

        public CallSiteReference CallSiteReference
        {
            get { return new CallSiteReference(new CallEdge(FunctionSymbol.CallNode)); }
        }

        public Operand GetFirstArgumentOperand()
        {
            return SourceOperand2;
        }
    }

    /// <summary>
    /// A compare of two operands under a condition code, setting the condition that a branch
    /// reads; it is of the branch kind.
    /// </summary>
    public sealed class CompareInstruction : Instruction
    {
        private readonly string m_conditionCode;

        /// <param name="conditionCode">The condition's mnemonic, such as "EQ" or "NE".</param>
        public CompareInstruction(string conditionCode, VariableOperand destinationOperand, Operand sourceOperand1,
            Operand sourceOperand2)
            : base(Opcode.Compare, destinationOperand, sourceOperand1, sourceOperand2)
        {
            m_conditionCode = conditionCode;
        }

        public override InstructionKind InstructionKind
        {
            get { return InstructionKind.Branch; }
        }

        public ConditionCode ConditionCode
        {
            get { return new ConditionCode(BasicBlock.Graph.FunctionUnit, m_conditionCode); }
        }
    }

    /// <summary>
    /// An operand of an instruction; a source operand links to the operand that defined its value.
    /// </summary>
    public abstract class Operand
    {
        protected Operand(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }

        /// <summary>
        /// The instruction that holds this operand.
        /// </summary>
        public Instruction Instruction { get; internal set; }

        /// <summary>
        /// For a source operand, the destination operand that defined its value; otherwise null.
        /// </summary>
        public Operand DefinitionOperand { get; protected set; }

        /// <summary>
        /// The instruction that defined this operand's value: its own for a destination operand.
        /// </summary>
        public Instruction DefinitionInstruction
        {
            get
            {
                if (DefinitionOperand != null)
                {
                    return DefinitionOperand.Instruction;
                }
                return Instruction != null && Instruction.DestinationOperands.Contains(this) ? Instruction : null;
            }
        }

        /// <summary>
        /// What the engine's null analysis proves of this operand's value; Maybe when nothing is
        /// recorded.
        /// </summary>
        public YesNoMaybe NullState { get; set; }

        public bool IsSingleExplicitDestinationOperand
        {
            get { return Instruction != null && Instruction.DestinationOperands.Count == 1 && Instruction.DestinationOperands[0] == this; }
        }

        public VariableOperand AsVariableOperand
        {
            get { return this as VariableOperand; }
        }

        /// <summary>
        /// Whether the instruction faults when the operand's value, or the pointer it reads through,
        /// is null.
        /// </summary>
        public virtual bool IsHazardousIfNull()
        {
            return false;
        }

        /// <summary>
        /// The parameter whose incoming value this operand is, or null.
        /// </summary>
        public virtual ParameterSymbol GetDefinedParameter()
        {
            return null;
        }

        /// <summary>
        /// The place of <see cref="GetDefinedParameter"/> among the function type's parameters, or
        /// -1 for none.
        /// </summary>
        public int GetDefinedParameterIndex()
        {
            ParameterSymbol parameter = GetDefinedParameter();
            return parameter == null ? -1 : parameter.Index;
        }

        /// <summary>
        /// Follows the value back through plain copies to the first operand that is not one: a
        /// value loaded from memory has that memory operand as its root, one defined otherwise the
        /// operand that its instruction defines.
        /// </summary>
        internal Operand GetCopyRoot()
        {
            Operand operand = this;
            while (operand.DefinitionOperand != null)
            {
                Operand definition = operand.DefinitionOperand;
                if (definition.Instruction.Opcode != Opcode.Assign)
                {
                    return definition;
                }
                operand = definition.Instruction.SourceOperand1;
            }
            return operand;
        }
    }

    /// <summary>
    /// A variable: a parameter, local or temporary.
    /// </summary>
    public sealed class VariableOperand : Operand
    {
        /// <summary>
        /// Makes an operand that defines the variable, for an instruction's destination.
        /// </summary>
        public VariableOperand(Symbol symbol, Type type)
            : base(type)
        {
            Symbol = symbol;
        }

        public Symbol Symbol { get; private set; }

        /// <summary>
        /// Makes a source operand that reads the value this operand defined.
        /// </summary>
        public VariableOperand Use()
        {
            return new VariableOperand(Symbol, Type) { DefinitionOperand = this };
        }

        public override ParameterSymbol GetDefinedParameter()
        {
            Instruction definitionInstruction = DefinitionInstruction;
            return definitionInstruction != null && definitionInstruction.IsEnterFunction ? Symbol as ParameterSymbol : null;
        }

        public override string ToString()
        {
            return Symbol.Name;
        }
    }

    /// <summary>
    /// Memory read or written through a base pointer: the dereference x.f has the base x.
    /// </summary>
    public sealed class MemoryOperand : Operand
    {
        public MemoryOperand(Operand baseOperand, Type type)
            : base(type)
        {
            BaseOperand = baseOperand;
        }

        public Operand BaseOperand { get; private set; }

        public override bool IsHazardousIfNull()
        {
            return true;
        }

        /// <summary>
        /// The parameter whose incoming value is the copy root of the base.
        /// </summary>
        public override ParameterSymbol GetDefinedParameter()
        {
            var root = BaseOperand == null ? null : BaseOperand.GetCopyRoot() as VariableOperand;
            return root == null ? null : root.GetDefinedParameter();
        }

        public override string ToString()
        {
            return "[" + BaseOperand + "]";
        }
    }

    public sealed class ImmediateOperand : Operand
    {
        private readonly long m_value;

        public ImmediateOperand(long value, Type type)
            : base(type)
        {
            m_value = value;
        }

        public ImmediateValue Value
        {
            get { return new ImmediateValue(m_value); }
        }

        public override string ToString()
        {
            return Type.IsNullPointer ? "null" : m_value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public struct ImmediateValue
    {
        private readonly long m_value;

        internal ImmediateValue(long value)
        {
            m_value = value;
        }

        public bool IsZero
        {
            get { return m_value == 0; }
        }
    }

    /// <summary>
    /// The function a call calls.
    /// </summary>
    public sealed class FunctionOperand : Operand
    {
        private readonly FunctionSymbol m_functionSymbol;

        internal FunctionOperand(FunctionSymbol functionSymbol)
            : base(functionSymbol.FunctionType)
        {
            m_functionSymbol = functionSymbol;
        }

        public override string ToString()
        {
            return m_functionSymbol.ToString();
        }
    }
}
