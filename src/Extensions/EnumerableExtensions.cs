/*
 * LINQ-style helpers for null and empty checks, AutoMapper mapping that skips empty sources,
 * de-duplication by key, lifting structs to nullables, and running an action over items in
 * parallel with a Dataflow block. ToNullableType and ProcessInParallelAsync use IsNullOrEmpty to
 * return early on null input.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace zenraLix.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<TDest> MapIfAny<TSource, TDest>(this IEnumerable<TSource> collection, IMapper mapper)
        {
            // Any() enumerates the source once before mapping, so a lazily computed sequence is
            // evaluated twice, and a null collection throws.
            return collection.Any() ? mapper.Map<IEnumerable<TDest>>(collection) : Enumerable.Empty<TDest>();
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            // The null check comes first, so IsEmpty never runs on null. This also serves strings,
            // which are sequences of characters.
            return collection == null || collection.IsEmpty();
        }

        public static bool IsEmpty<T>(this IEnumerable<T> collection)
        {
            return !collection.Any();
        }

        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return !collection.IsNullOrEmpty();
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Evaluated lazily, keeping the first element for each key in source order. Example:
            // selecting by length on "a", "bb", "c" yields "a", "bb".
            var seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static IEnumerable<T?> ToNullableType<T>(this IEnumerable<T> typeValues) where T : struct
        {
            if (typeValues.IsNullOrEmpty())
            {
                return Enumerable.Empty<T?>();
            }

            IEnumerable<T?> nullableValues = new List<T?>();
            foreach (var type in typeValues)
            {
                // Append returns a new wrapping sequence and leaves the list empty, so the result
                // is a chain of n lazy wrappers.
                nullableValues = nullableValues.Append(type);
            }

            return nullableValues;
        }

        /// <summary>
        /// Asynchronously executes an enumerable in parallel
        /// </summary>
        /// <param name="degreeOfParallelism">If not specified, it will be the processor count</param>
        public static async Task ProcessInParallelAsync<T>(this IEnumerable<T> list, Action<T> asyncOperation, int? degreeOfParallelism = null)
        {
            // The synchronous action is moved onto the thread pool, and the block awaits it as
            // that item's work.
            async Task Operation(T listItem) => await Task.Run(() => asyncOperation(listItem));

            if (list.IsNullOrEmpty())
            {
                return;
            }

            // With no value given, up to Environment.ProcessorCount items run at once.
            var options = new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = degreeOfParallelism ?? Environment.ProcessorCount
            };

            var transformBlock = new ActionBlock<T>(Operation, options);

            foreach (var listItem in list)
            {
                // Items are posted in order, and the block starts up to MaxDegreeOfParallelism of
                // them concurrently.
                await transformBlock.SendAsync(listItem);
            }

            // Complete must follow the last send. Completion then finishes once every item has
            // run, and it faults if any action threw.
            transformBlock.Complete();
            await transformBlock.Completion;
        }
    }
}
