/*
 * Starts the cross-promotion on the same GameObject on Start and on each later enable, if there is
 * a connection and the location passes its show checks, and sends an analytics event on clicks.
 * The public Init must run before Start for its location names and dependencies to be used.
 */
using System.Collections.Generic;
using Core.Analytics;
using Core.Utils;
using Evrario;
using UI;

public class CrossPromotionAmbient : BaseBehaviour
{
	private CrossPromotion m_crossPromotion;

	private string m_crossPromoLocation;
	private string m_analyticsLocation;

	/// <summary>
	/// Keeps OnEnable from running setup before Start, since Unity calls OnEnable first on the
	/// first activation.
	/// </summary>
	private bool m_started;
	// Whether the cross-promotion still waits for its Initialize
	private bool m_first;

	private List<CrossPromotion.VisualDependency> m_visualDependencies;

	public void PressedButton()
	{
		m_crossPromotion.PressedAdd();

		string name = m_crossPromotion.GetCurrentAdAnalyticName();

		List<Core.Analytics.Dispatcher.Param> parameters = new List<Core.Analytics.Dispatcher.Param>();
		parameters.Add(new Core.Analytics.Dispatcher.Param("name", name));
		parameters.Add(new Core.Analytics.Dispatcher.Param("location", m_analyticsLocation));
		// The click event carries the current ad's name and the analytics location.
		Dispatcher.SendEvent("ambient_video_clicked", parameters.ToArray());
	}
	
	public void Init(string crossPromoLocation, string analyticsLocation, List<CrossPromotion.VisualDependency> dependencies = null)
    {
		m_analyticsLocation = analyticsLocation;
		m_crossPromoLocation = crossPromoLocation;
		m_visualDependencies = dependencies;
	}

	/*** Life Cycle ***/
	protected override void Start()
	{
		base.Start();

		Init();

		m_started = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (m_started)
		{
			Init();
		}
	}

	/*** Private ***/

	private void Init()
	{
		if (m_crossPromotion == null)
		{
			m_crossPromotion = GetComponent<CrossPromotion>();
			m_first = true;
		}

		// hide, in case
		m_crossPromotion.Hide();

		// does the cross-promo have one?
		bool connection = UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
		// Without a connection the ad stays hidden and nothing plays.
		if (connection)
		{
			Evrario.CrossPromotionLocation page = MonoSingleton<CrossPromotionManager>.Instance.GetLocationSettings(m_crossPromoLocation);
			// All four checks on the location must pass before anything plays.
			if (page != null && page.CanShow() && page.CanShow_BootsBetween() && page.CanShow_TimeBefore())
			{
				if (m_first)
				{
					m_crossPromotion.Initialize(m_crossPromoLocation, m_visualDependencies);
					// Dependencies are handed over only once; the CrossPromotion keeps them for
					// later plays.
					m_visualDependencies = null;
					m_first = false;
				}
				m_crossPromotion.PlayAd();
			}
		}
	}
}
