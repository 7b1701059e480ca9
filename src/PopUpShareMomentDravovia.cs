/*
 * Share popup showing a score and a grid image. ShowPopup creates it from a given model, puts it
 * on top of its siblings, records it for HidePopup, and fills it in. Pressing share posts the
 * texture with a link and sends a "moment_shared" event. If no texture is held yet, it first waits
 * for the end of the frame and captures the share area of the canvas.
 */
using System.Collections;
using Core.Utils;
using DravoviaServerObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;
using Core.Analytics;

public class PopupShareMomentDravovia : BaseBehaviour
{
    [SerializeField]
    private Text m_scoreText;

    [SerializeField]
    private Text m_scoreDescription;

    [SerializeField]
    private RawImage m_gridImage;

    [SerializeField]
    private GameObject m_shareObject;

    private Texture2D m_texture;
    private int m_score;

   	/// <summary>
   	/// Holds only the most recently shown popup. A second ShowPopup overwrites it, so HidePopup
   	/// destroys only the newest one.
   	/// </summary>
   	private static GameObject s_gameObject;

    private void Initialize(Texture2D gridImage, int score)
    {
        m_score = score;
        m_gridImage.texture = gridImage;
        m_scoreText.text = m_score.ToString();
        m_texture = gridImage;
        // Endless levels label the number as a distance; other levels label it as a score.
        if (LevelManager.Instance.IsCurrentLevelEndless())
        {
            m_scoreDescription.text = TextManager.Get("GameOverScreen.Distance");
        }
        else
        {
            m_scoreDescription.text = TextManager.Get("GameOverScreen.Score");
        }
       
    }

    private void TakeShotAndShare()
    {
        if (m_texture == null)
        {
            StartCoroutine(OnPostRenderSnapShot());
        }
        else
        {
            Share();
        }
    }

    private void Share()
    {
        DravoviaGameSettings gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();
        string info = gameSettings.links.shareLink;


        // An empty or missing share link from the game settings falls back to a fixed default.
        if(string.IsNullOrEmpty(info))
        {
            info = "http://share-gallery.example/";
        }

        NativeShare.PostImage(info, m_texture);
        Dispatcher.SendEvent("moment_shared", "score", m_score); 
    }

    private IEnumerator OnPostRenderSnapShot()
    {
        // Waiting for the end of the frame lets rendering finish before the snapshot of the share
        // area is taken.
        yield return new WaitForEndOfFrame();

        RectTransform transform = (RectTransform)m_shareObject.transform;
        SnapShot.TakeCanvasSnapshot(transform, texture2d =>
        {
            m_texture = texture2d;
            Share();
        });
    }

    public static PopupShareMomentDravovia ShowPopup(Texture2D gridImage, int score, Transform parent, GameObject model)
    {
        GameObject go = GameObject.Instantiate(model, parent);
        go.transform.SetAsLastSibling();
        s_gameObject = go;
        PopupShareMomentDravovia popup = go.GetComponent<PopupShareMomentDravovia>();
        popup.Initialize(gridImage, score);
        return popup;
    }

    public static void HidePopup()
    {
        if (s_gameObject != null)
        {
            Destroy(s_gameObject);
            s_gameObject = null;
        }
    }


    public void PressedShare()
    {
        TakeShotAndShare();
    }

    public void PressedOutSide()
    {
        Destroy(gameObject);
    }
}
