// Stand-in for the Code Analysis Phoenix engine (Phx.Graphs): the flow graph of the hand-built IR
// and the call graph that its calls lead to.
using System.Collections.Generic;
using Phx.BitVector;
using Phx.IR;

namespace Phx.Graphs
{
    /// <summary>
    /// The flow graph of a function unit; its first block is the entry block.
    /// </summary>
    public sealed class Graph
    {
        private readonly List<BasicBlock> m_basicBlocks = new List<BasicBlock>();

        internal Graph(FunctionUnit functionUnit)
        {
            FunctionUnit = functionUnit;
        }

        public FunctionUnit FunctionUnit { get; private set; }

        public IEnumerable<BasicBlock> BasicBlocks
        {
            get { return m_basicBlocks; }
        }

        public BasicBlock AddBlock()
        {
            var block = new BasicBlock(this, m_basicBlocks.Count);
            m_basicBlocks.Add(block);
            return block;
        }

        /// <summary>
        /// Whether every path from the entry block to the block passes a block of the set, the
        /// block itself counting.
        /// </summary>
        /// <param name="unused">Read by the engine; the stand-in does not read it.</param>
        public bool Dominates(Sparse dominators, BasicBlock block, bool unused)
        {
            // Searches the paths from the entry that avoid the set; the block is dominated when
            // none of them reaches it.
            var reached = new HashSet<BasicBlock>();
            var pending = new Stack<BasicBlock>();
            pending.Push(m_basicBlocks[0]);
            while (pending.Count > 0)
            {
                BasicBlock current = pending.Pop();
                if (dominators.GetBit(current.Id) || !reached.Add(current))
                {
                    continue;
                }

                if (current == block)
                {
                    return false;
                }

                current.Successors.ForEach(pending.Push);
            }

            return true;
        }
    }

    public sealed class BasicBlock
    {
        private readonly List<Instruction> m_instructions = new List<Instruction>();

        internal BasicBlock(Graph graph, int id)
        {
            Graph = graph;
            Id = id;
            Successors = new List<BasicBlock>();
        }

        public Graph Graph { get; private set; }

        public int Id { get; private set; }

        public IEnumerable<Instruction> Instructions
        {
            get { return m_instructions; }
        }

        /// <summary>
        /// The blocks that normal flow, not exception flow, reaches from this one.
        /// </summary>
        public List<BasicBlock> Successors { get; private set; }

        /// <summary>
        /// The one block that normal flow reaches from this one; null when there is not exactly
        /// one.
        /// </summary>
        public BasicBlock UniqueNonEHSuccessorBlock
        {
            get { return Successors.Count == 1 ? Successors[0] : null; }
        }

        /// <summary>
        /// Appends the instruction, at its source line and column.
        /// </summary>
        public Instruction Append(uint lineNumber, int columnNumber, Instruction instruction)
        {
            instruction.Place(this, lineNumber, columnNumber);
            m_instructions.Add(instruction);
            return instruction;
        }
    }

    /// <summary>
    /// The call graph node of a function.
    /// </summary>
    public sealed class CallNode
    {
    }

    public sealed class CallEdge
    {
        internal CallEdge(CallNode calleeCallNode)
        {
            CalleeCallNode = calleeCallNode;
        }

        public CallNode CalleeCallNode { get; private set; }
    }

    /// <summary>
    /// A call site, on the call graph edge to its callee.
    /// </summary>
    public sealed class CallSiteReference
    {
        internal CallSiteReference(CallEdge parentCallEdge)
        {
            ParentCallEdge = parentCallEdge;
        }

        public CallEdge ParentCallEdge { get; private set; }
    }
}
