/*
 * Sends a message to Unity's error log unchanged.
 */
using UnityEngine;

namespace Zensator
{
    public static class JLogger
    {
        public static void WriteError(string message)
        {
            Debug.LogError(message);
        }
    }
}
