/*
 * Shows a level's one-, two- and three-star targets in a popup before play starts. Each time the
 * object is enabled, it plays a cue and turns shape interaction off. Configure then fills in the
 * targets, shows the timer and moves the star panel for timed levels, and toggles the boss label.
 * Pressing start hides the popup, sends an unpause event, unpauses the board audio channel and
 * runs the callback last stored by SetCallBack.
 */
using Core.Audio;
using Core.Utils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StarRequirementPopup : DravoviaBaseBehaviour {

    [SerializeField]
    private Text m_text1StarRequirement;
    [SerializeField]
    private Text m_text2StarRequirement;
    [SerializeField]
    private Text m_text3StarRequirement;
    [SerializeField]
    private GameObject m_timerGameObject;
    [SerializeField]
    private GameObject m_starObject;
    [SerializeField]
    private GameObject m_bossLevelText;

    [SerializeField]
    private Text m_timerText;

    private const string SFX_PRESSED_START = "start";
    private const string SFX_LEVEL_SELECTED = "showStarRequirements";

    private System.Action m_callBack;

    private Vector2 TIMED_STAR_LOCATION = new Vector2(-1055.75f, 779.75f);

    protected override void OnEnable (){
        base.OnEnable();
        MonoSingleton<AudioManager>.Instance.PlayOneShot( SFX_LEVEL_SELECTED, SetupChannels.AMBIENCE );

        GameplayEvents.SendShapeInteractionEvent(false);
    }

    /// <summary>
    /// A time of zero, the default, marks the level as untimed, and Approximately treats values
    /// within float tolerance of zero the same way.
    /// </summary>
    public void Configure(Level level, float time = 0, bool isBossLevel = false )
    {
        m_text1StarRequirement.text = level.GetStarRequirement(0).ToString();
        m_text2StarRequirement.text = level.GetStarRequirement(1).ToString();
        m_text3StarRequirement.text = level.GetStarRequirement(2).ToString();
        if( !Mathf.Approximately(time, 0) )
        {
            m_timerGameObject.SetActive(true);
            m_timerText.text = time.ToString();

            var rectTrans = m_starObject.GetComponent<RectTransform>();

            // The vector's x sets the top edge offset and its y sets the bottom edge offset, while
            // both horizontal offsets stay as they were.
            rectTrans.offsetMax = new Vector2(rectTrans.offsetMax.x, TIMED_STAR_LOCATION.x);
            rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, TIMED_STAR_LOCATION.y);
        }
        m_bossLevelText.SetActive(isBossLevel);
    }

    public void OnStartPressed(){
        MonoSingleton<AudioManager>.Instance.PlayOneShot( SFX_PRESSED_START, SetupChannels.AMBIENCE );

        gameObject.SetActive(false);

        GameplayEvents.SendGamePausedEvent(false);
        MonoSingleton<AudioManager>.Instance.UnpauseChannel((int)SetupChannels.BOARD, 0f);

        if (m_callBack != null)
        {
            m_callBack();
        }
    }

    public void SetCallBack(Action callBack)
    {
        m_callBack = callBack;
    }
}
