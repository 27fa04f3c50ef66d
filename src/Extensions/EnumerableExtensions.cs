using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PrepaidMini.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Starts the task for every item at once and hands each result on, with its item, as it
        /// completes. The returned task ends when all of them have.
        /// </summary>
        public static Task ForEachAsync<T, TResult>(this IEnumerable<T> source, Func<T, Task<TResult>> taskSelector, Action<T, TResult> resultProcessor = null)
        {
            return Task.WhenAll(source.Select(async item =>
            {
                var result = await taskSelector(item);
                resultProcessor?.Invoke(item, result);
            }));
        }
    }
}
