// Stand-in for the Code Analysis Phoenix engine (Phx.Common): the opcodes of the hand-built IR.
namespace Phx.Common
{
    public sealed class Opcode
    {
        public static readonly Opcode Assign = new Opcode("ASSIGN");
        public static readonly Opcode Call = new Opcode("CALL");
        public static readonly Opcode Compare = new Opcode("COMPARE");
        public static readonly Opcode EnterFunction = new Opcode("ENTERFUNCTION");
        public static readonly Opcode ExitFunction = new Opcode("EXITFUNCTION");

        private readonly string m_name;

        private Opcode(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
