// Stand-in for the Code Analysis Phoenix engine (Phx.BitVector): a sparse set of bits.
using System.Collections.Generic;

namespace Phx.BitVector
{
    public sealed class Sparse
    {
        private readonly HashSet<int> m_bits = new HashSet<int>();

        private Sparse()
        {
        }

        /// <param name="lifetime">The engine's memory lifetime; the stand-in allocates from the managed heap and does not read it.</param>
        public static Sparse New(object lifetime)
        {
            return new Sparse();
        }

        public void SetBit(int bit)
        {
            m_bits.Add(bit);
        }

        public bool GetBit(int bit)
        {
            return m_bits.Contains(bit);
        }
    }
}
