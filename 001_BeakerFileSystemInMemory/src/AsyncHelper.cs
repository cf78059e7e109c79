using System;
using System.Threading;
using System.Threading.Tasks;

namespace Beaker.FileSystem
{
    internal static class AsyncHelper
    {
        /// <summary>
        /// Gives a task of the function's result; a token that is already cancelled gives a
        /// cancelled task, without calling the function.
        /// </summary>
        public static Task<T> ToTask<T>(Func<T> function, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Task.FromCanceled<T>(cancellationToken);

            return Task.FromResult(function());
        }
    }
}
