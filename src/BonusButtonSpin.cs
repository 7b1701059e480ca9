/*
 * Shows or hides a video icon, and keeps it hidden when the device reports no internet.
 */
using UnityEngine;
using Evrario.Billing;
using Evrario;

public class BonusButtonSpin : MonoBehaviour
{
    [SerializeField] GameObject m_videoIcon;

	void Start ()
    {	
		
	}

    public void ShowVideoIcon(bool show)
    {
        // The caller's request applies only while some network is reachable.
        if (Application.internetReachability == NetworkReachability.NotReachable) //issue 37264 internet connection issue
        {
            m_videoIcon.SetActive(false);
        }
        else
        {
            m_videoIcon.SetActive(show);
        }
    }
}
