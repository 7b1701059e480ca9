/*
 * Maps a feedback type to the matching shared haptic in HapticFeedbackManager and triggers it.
 * Notifications pass their type straight to the single notification haptic.
 */
using UnityEngine;
using Core.Utils;

public class HapticTrigger : MonoBehaviour
{
	public void TriggerLightImpactHapticFeedback(HapticFeedbackManager.Type type)
	{
		// Each of the four listed types fires its own haptic regardless of the method's name; any
		// other value fires nothing.
		switch(type)
		{
			case HapticFeedbackManager.Type.SELECTION:
			{
				HapticFeedbackManager.SELECTION_HAPTIC.Trigger();
				break;
			}
			case HapticFeedbackManager.Type.HEAVY_IMPACT:
			{
				HapticFeedbackManager.HEAVY_IMPACT_HAPTIC.Trigger();
				break;
			}  
			case HapticFeedbackManager.Type.MEDIUM_IMPACT:
			{
				HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger();
				break;
			}  
			case HapticFeedbackManager.Type.LIGHT_IMPACT:
			{
				HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
				break;
			}    	
		}    
	}  

	public void TriggerHapticNotification(HapticFeedbackManager.HapticNotifier.Type type)
	{
		HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(type);
	}
}
