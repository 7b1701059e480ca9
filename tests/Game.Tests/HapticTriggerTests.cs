/*
 * Checks that both HapticTrigger calls reach HapticEngine's played list; the impact call plays the
 * type it is given.
 */
using Core.Utils;
using NativeHaptics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HapticTriggerTests : EngineTest
    {
        [Fact]
        public void AHapticTriggerReachesTheDevice()
        {
            HapticTrigger trigger = new GameObject("Trigger").AddComponent<HapticTrigger>();
            trigger.TriggerLightImpactHapticFeedback(HapticFeedbackManager.Type.HEAVY_IMPACT);
            trigger.TriggerHapticNotification(HapticFeedbackManager.HapticNotifier.Type.SUCCESS);
            // Only the last two entries are compared, because the static list may still hold
            // effects from earlier tests.
            Assert.Equal(new[] { "HEAVY_IMPACT", "NOTIFICATION_SUCCESS" }, HapticEngine.s_played.GetRange(HapticEngine.s_played.Count - 2, 2));
        }
    }
}
