/*
 * Asks the player for consent to the current terms: CheckGPDR opens the consent popup while the
 * player has not agreed to this version; the popup keeps the answer and sends it to the server.
 */
using Core.Utils;
using UI.Popups;

namespace Core.GDPR
{
	public class GDPRManager : MonoSingleton<GDPRManager>
	{
		private GDPRData m_data;

		public void SetGDPRData(GDPRData data)
		{
			m_data = data;
		}

		public void CheckGPDR()
		{
			if (m_data == null || SaveDataManager.GetBool("agreed_", m_data.version, false))
				return;

			PopUpGDPR popup = PopupBase.ShowPopup<PopUpGDPR>(PopUpGDPR.PREFAB_NAME);
			popup.Configure(m_data);
		}
	}
}
