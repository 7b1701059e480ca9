/*
 * The device's haptic feedback: selection, impacts of three strengths and notifications, each
 * handed to the native haptic engine when triggered.
 */
using NativeHaptics;

namespace Core.Utils
{
	public class HapticFeedbackManager : MonoSingleton<HapticFeedbackManager>
	{
		/// <summary>
		/// The member names become the effect names sent to the native engine, so renaming a member
		/// changes the string Trigger sends.
		/// </summary>
		public enum Type
		{
			SELECTION,
			LIGHT_IMPACT,
			MEDIUM_IMPACT,
			HEAVY_IMPACT
		}

		/// <summary>
		/// Shared instances, built once with the class, so callers trigger these rather than
		/// constructing their own.
		/// </summary>
		public static readonly Haptic SELECTION_HAPTIC = new Haptic(Type.SELECTION);
		public static readonly Haptic LIGHT_IMPACT_HAPTIC = new Haptic(Type.LIGHT_IMPACT);
		public static readonly Haptic MEDIUM_IMPACT_HAPTIC = new Haptic(Type.MEDIUM_IMPACT);
		public static readonly Haptic HEAVY_IMPACT_HAPTIC = new Haptic(Type.HEAVY_IMPACT);
		public static readonly HapticNotifier NOTIFICATION_HAPTIC = new HapticNotifier();

		public class Haptic
		{
			private Type m_type;

			public Haptic(Type type)
			{
				m_type = type;
			}

			public void Trigger()
			{
				// Enum ToString gives the member's name, so LIGHT_IMPACT is sent as
				// "LIGHT_IMPACT".
				HapticEngine.Play(m_type.ToString());
			}
		}

		public class HapticNotifier
		{
			public enum Type
			{
				SUCCESS,
				WARNING,
				FAILURE
			}

			public void Trigger(Type type)
			{
				// The concatenation calls the enum's ToString, so FAILURE is sent as
				// "NOTIFICATION_FAILURE".
				HapticEngine.Play("NOTIFICATION_" + type);
			}
		}
	}
}
