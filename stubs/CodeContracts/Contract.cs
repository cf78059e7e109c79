// Stand-in for the Code Contracts binary rewriter (ccrewrite), which no registry here serves.
// Without it System.Diagnostics.Contracts.Contract.Requires<TException> ends the process, so this
// class, linked into each Beaker part, is found first by name lookup from the Beaker.* namespaces
// and performs the checks at run time, as the rewritten code would.
using System;
using System.Diagnostics;

namespace Beaker
{
    internal static class Contract
    {
        /// <summary>
        /// Throws a new <typeparamref name="TException"/> when the condition is false.
        /// </summary>
        public static void Requires<TException>(bool condition) where TException : Exception, new()
        {
            if (!condition)
                throw new TException();
        }

        /// <summary>
        /// Throws a <typeparamref name="TException"/> made from the user string when the condition
        /// is false: the parameter name of an ArgumentNullException, the message of an
        /// ArgumentException.
        /// </summary>
        public static void Requires<TException>(bool condition, string userMessage) where TException : Exception
        {
            if (!condition)
                throw (TException)Activator.CreateInstance(typeof(TException), userMessage);
        }

        /// <summary>
        /// Postconditions are not checked, as with the real Contract class without CONTRACTS_FULL.
        /// </summary>
        [Conditional("CONTRACTS_FULL")]
        public static void Ensures(bool condition)
        {
        }

        /// <summary>
        /// Stands for the method's return value inside Ensures.
        /// </summary>
        public static T Result<T>()
        {
            return default(T);
        }
    }
}
