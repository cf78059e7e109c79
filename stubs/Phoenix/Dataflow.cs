// Stand-in for the Code Analysis Phoenix engine (Microsoft.VisualStudio.CodeAnalysis.Phoenix.Dataflow):
// the copy and null analyses, computed from the hand-built IR.
using System;
using Phx.IR;
using Phx.Lattices;

namespace Microsoft.VisualStudio.CodeAnalysis.Phoenix.Dataflow
{
    public class CopyAnalysisResult
    {
        /// <summary>
        /// Follows the operand back through plain copies to the first operand that is not one.
        /// </summary>
        public Operand GetRootOperand(Operand operand)
        {
            return operand.GetCopyRoot();
        }
    }

    /// <summary>
    /// The copy analysis, shared by the rules.
    /// </summary>
    public sealed class SharedCopyAnalysisResult : CopyAnalysisResult
    {
    }

    public sealed class NullAnalysisResult
    {
        /// <summary>
        /// The state recorded for the operand when the IR was built; Maybe where none was.
        /// </summary>
        public NullState GetOperandState(Operand operand)
        {
            return new NullState(operand.NullState);
        }
    }

    /// <summary>
    /// The null analysis, shared by the rules.
    /// </summary>
    public sealed class SharedNullAnalysisResult
    {
        private readonly NullAnalysisResult m_nullAnalysisResult = new NullAnalysisResult();

        public NullAnalysisResult NullAnalysisResult
        {
            get { return m_nullAnalysisResult; }
        }
    }

    /// <summary>
    /// The reasons that excuse a dereference from being reported; the stand-in records none.
    /// </summary>
    [Flags]
    public enum Excuses
    {
        None = 0
    }

    public sealed class NullState
    {
        public NullState(YesNoMaybe state)
        {
            State = state;
        }

        public YesNoMaybe State { get; private set; }

        public Excuses Excuses
        {
            get { return Excuses.None; }
        }
    }
}
