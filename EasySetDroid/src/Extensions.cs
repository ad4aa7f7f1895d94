/*
 * Small helpers: lazy chunking of a sequence, a task timeout wrapper, and a shortcut to the
 * I18NPortable translator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace

namespace EasySetDroid
{
    public static class Extensions
    {
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> source, int chunksize)
        {
            while (source.Any())
            {
                yield return source.Take(chunksize);
                // Each pass chains another Skip, so 120 items in chunks of 50 yield 50, 50, then
                // 20.
                source = source.Skip(chunksize);
            }
        }

        public static async Task<TResult> WithTimeout<TResult>(this Task<TResult> task, TimeSpan timeout)
        {
            Task winner = await Task.WhenAny(task, Task.Delay(timeout));

            // On timeout the original task is not cancelled and keeps running.
            if (winner != task) throw new TimeoutException();

            return await task;  // Unwrap result/re-throw
        }

        public static string Translate(string key, params object[] args)
        {
            return I18NPortable.Extensions.Translate(key, args);
        }


    }
}
