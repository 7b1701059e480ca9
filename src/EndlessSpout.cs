/*
 * Drives the UI of a spout that offers extra balls. It switches between a deploy button and a
 * video button and fills each button's ball count from the gameplay settings read in Awake. It
 * also plays the extend animation. Showing either button hides the other, showing the deploy
 * button also starts the inherited DisableFunnelCollision coroutine, and TurnOffButtons hides
 * both.
 */
using UnityEngine;
using UnityEngine.UI;
using DravoviaServerObjects;

public class EndlessSpout : Spout
{
	private const string PLAY_ANIM_NAME = "Extend";

	[SerializeField] private GameObject m_deployButton;
	[SerializeField] private GameObject m_videoIcon;
	[SerializeField] private Animator m_anim;
	[SerializeField] private Text m_freeBallsNumber;
	[SerializeField] private Text m_videoBallsNumber;

	/// <summary>
	/// m_gameSettings must be filled here before either Show method runs, because both read
	/// gamePlaySettings from it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

        // Get game settings
        m_gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();
	}

	public void ShowVideoButton( bool showIcon = true )
	{
		m_deployButton.SetActive( false );
		m_videoButton.SetActive( true );
		// showIcon only toggles the icon; the video button itself is always shown.
		m_videoIcon.SetActive( showIcon );

		DravoviaGameSettings.GamePlaySettings gameMechanicsSettingsEx = m_gameSettings.gamePlaySettings;
        m_videoBallsNumber.text = gameMechanicsSettingsEx.spoutsFreeBallsVideo.ToString();
    }

    public void PlayOpenAnim()
	{
		m_anim.Play( PLAY_ANIM_NAME );
	}

	public void ShowDeployButton()
	{
		StartCoroutine( DisableFunnelCollision() );
		m_deployButton.SetActive( true );
		m_videoButton.SetActive( false );

        DravoviaGameSettings.GamePlaySettings gameMechanicsSettingsEx = m_gameSettings.gamePlaySettings;
        m_freeBallsNumber.text = gameMechanicsSettingsEx.spoutsFreeBalls.ToString();
    }

	public void TurnOffButtons()
	{
		m_deployButton.SetActive( false );
		m_videoButton.SetActive( false );
	}
}
