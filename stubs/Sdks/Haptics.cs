/*
 * Stand-in for the device's native haptic engine: each feedback asked for is recorded and printed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NativeHaptics
{
    public static class HapticEngine
    {
        public static readonly List<string> s_played = new List<string>();

        public static void Play(string feedback)
        {
            s_played.Add(feedback);
            Debug.Log("Haptic: " + feedback);
        }
    }
}
