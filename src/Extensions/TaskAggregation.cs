/*
 * Starts every delegate on the thread pool at once, then waits for each to finish in completion
 * order. Faults and cancellations are collected, and one AggregateException is raised only after
 * all tasks have ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zenraLix.Extensions
{
    public static class TaskAggregation
    {
        public static async Task WhenAll(params Func<Task>[] actions)
        {
            // A null or empty delegate array is rejected before any work starts.
            if (actions.IsNullOrEmpty())
            {
                throw new ArgumentException("The 'actions' is required and cannot be empty");
            }

            var tasks = new List<Task>();
            foreach (var action in actions)
            {
                var task = Task.Run(action);
                tasks.Add(task);
            }

            var exceptions = new List<Exception>();
            int count = tasks.Count;
            for (int i = 0; i < count; i++)
            {
                // WhenAny returns tasks in the order they finish, and the loop runs once for each
                // task.
                Task task = await Task.WhenAny(tasks);
                if (task.Exception != null)
                {
                    // task.Exception is itself an AggregateException, so failures end up nested
                    // inside the aggregate thrown below.
                    exceptions.Add(task.Exception);
                }
                else if (task.IsCanceled)
                {
                    // A canceled task has no Exception, so a TaskCanceledException is recorded for
                    // it instead.
                    exceptions.Add(new TaskCanceledException(task));
                }
                tasks.Remove(task);
            }

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }
        }
    }
}
