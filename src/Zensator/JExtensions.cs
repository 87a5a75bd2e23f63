using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public static class JExtensions
    {
        /// <summary>
        /// For tasks that are not awaited: a fault is logged instead of being lost.
        /// </summary>
        public static void WrapErrors(this Task task)
        {
            if (task.IsCompleted)
                logFault(task);
            else
                task.ContinueWith(logFault, TaskContinuationOptions.ExecuteSynchronously);
        }

        private static void logFault(Task task)
        {
            if (task.IsFaulted)
                Debug.LogError(task.Exception.GetBaseException().Message);
        }

        public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.Remove(key);
        }
    }
}
