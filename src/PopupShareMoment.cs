/*
 * Builds a carousel with one share card per entry in m_shareCellPrefabs and handles snapping,
 * sharing and closing. SetScreenShot must run before ShowPopup so the cards get the image.
 * ShowPopup loads the prefab under the screen canvas and calls Initialize, which creates the cards
 * and sets the layout padding. When a drag ends, EndDrag picks a card and starts an eased move
 * that Update advances. Pressing a card centres it, waits, captures part of it, shares the image,
 * logs the score, then plays the outro, which destroys the popup.
 */
using Core.Analytics;
using Core.Audio;
using System.Collections;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for share moments.
/// </summary>
public class PopupShareMoment : BaseBehaviour
{
    /// <summary>
    /// Resources.Load takes this path relative to a Resources folder.
    /// </summary>
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpShareMoment";
    private const string ANIM_OUTRO = "Outro";
    public const float DELAY_BEFORE_SENDING_SHARE_MOMENT = 1.0f;
    
    [SerializeField]
    private ScrollRect m_scrollRect;
    [SerializeField]
    private GameObject[] m_shareCellPrefabs;
    [SerializeField]
    private Transform m_scrollViewContent;
    [SerializeField]
    private HorizontalLayoutGroup m_scrollViewLayoutGroup;
    [SerializeField]
    private RectTransform m_viewPort;
    [SerializeField]
    private ShareMomentScrollView m_scrollViewMessageHandler;

    private Texture2D m_textureToPost;
    private int m_score;
    private string m_shareLink;

    /// <summary>
    /// One cell per prefab, in prefab order; each cell's slot here is the index given to its Init.
    /// </summary>
    private ShareCell[] m_shareCells;
    private int m_currentCell;

    /// <summary>
    /// State for the eased move: MoveToCell writes it and MoveUpdate reads it while m_isMoving is
    /// true.
    /// </summary>
    private float m_movementStartX;
    private float m_movementDeltaX;
    private float m_movementDuration;
    private float m_movementTime;

    private bool m_isMoving;

    private const float SCROLL_MOVEMENT_DURATION = 0.2f;
    private const float SCROLL_DRAG_THRESHOLD = 80.0f; // Minimum for drag between cells before it snaps to the other cell

    /// <summary>
    /// Only the latest popup from ShowPopup is tracked, and HidePopup destroys only that one.
    /// </summary>
    private static GameObject s_popupGameObject;
    private static Texture2D s_inGameScreenShot = null;

    private const string MENU_CANCEL = "MENU_CANCEL";
    private const string BUTTON_PRESSED_AUDIO = "BUTTON_POSITIVE";

    protected override void Update()
    {
        MoveUpdate();
    }

    private void Initialize(int score, string shareLink)
    {
        m_shareLink = shareLink;
        m_score = score;

        int shareCellCount = m_shareCellPrefabs.Length;
        m_shareCells = new ShareCell[shareCellCount];

        for(int c = 0; c < shareCellCount; ++c)
        {
            GameObject cellPrefab = m_shareCellPrefabs[c];
            GameObject shareCellGameObject = Instantiate(cellPrefab, m_scrollViewContent);
            ShareCell shareCell = shareCellGameObject.GetComponentInChildren<ShareCell>();
            shareCell.Init(this, c, s_inGameScreenShot, m_score, m_shareLink);
            m_shareCells[c] = shareCell;
        }

        // Set padding 
        m_scrollViewLayoutGroup.padding.left = (int)((m_viewPort.rect.width - ((RectTransform)m_shareCells[0].transform).rect.width) / 2.0f);
        m_scrollViewLayoutGroup.padding.right = (int)((m_viewPort.rect.width - ((RectTransform)m_shareCells[shareCellCount - 1].transform).rect.width) / 2.0f);

        m_currentCell = 0;

        m_isMoving = false;

        // The scroll view handler calls EndDrag when a drag finishes.
        m_scrollViewMessageHandler.Init(EndDrag);
    }

    // Get the centre position of a share cell
    private float CentreOfShareCell(int n)
    {
        // Clamps out-of-range indices, then sums the widths of the cells before n; for three cells
        // 600 wide, n = 2 gives 1200.
        n = Mathf.Clamp(n, 0, m_shareCells.Length - 1);

        float x = 0.0f;

        for(int c = 0; c < n; ++c)
        {
            x += ((RectTransform)m_shareCells[c].transform).rect.width;
        }

        return x;
    }

    private void EndDrag()
    {
        // With its rest at 0, a release at -50 springs back and a release at -100 moves to the
        // next card. At either end no move starts, so the content stays where it was released.
        float currentCellX = -CentreOfShareCell(m_currentCell);
        float scrollViewX = m_scrollViewContent.localPosition.x;

        if (Mathf.Abs(scrollViewX - currentCellX) < SCROLL_DRAG_THRESHOLD)
        {
            MoveToCell(m_currentCell);
        }
        else if (scrollViewX < currentCellX)
        {
            if (m_currentCell < m_shareCells.Length - 1)
            {
                m_currentCell++;
                MoveToCell(m_currentCell);
            }
        }
        else
        {
            if (scrollViewX > currentCellX && m_currentCell > 0)
            {
                m_currentCell--;
                MoveToCell(m_currentCell);
            }
        }
    }

    private void SnapToCell(int cellNum)
    {
        float centreX = -CentreOfShareCell(m_currentCell);

        Vector3 position = m_scrollViewContent.localPosition;
        position.x = centreX;
        m_scrollViewContent.localPosition = position;

        m_scrollRect.velocity = Vector2.zero; // Stop inertia 
    }

    private void MoveToCell(int cellNum)
    {
        // Targets m_currentCell, not cellNum. Zeroing the ScrollRect velocity stops inertia from
        // fighting the move.
        float centreX = -CentreOfShareCell(m_currentCell);

        m_movementStartX = m_scrollViewContent.localPosition.x;
        m_movementDeltaX = centreX - m_movementStartX;
        m_movementDuration = SCROLL_MOVEMENT_DURATION;
        m_movementTime = 0.0f;

        m_isMoving = true;

        m_scrollRect.velocity = Vector2.zero; // Stop inertia 
    }

    private void MoveUpdate()
    {
        if (m_isMoving == true)
        {
            m_movementTime += Time.deltaTime;

            if (m_movementTime >= m_movementDuration)
            {
                // The last frame sets the exact target, so the easing never leaves the content
                // short.
                PositionScrollX(m_movementStartX + m_movementDeltaX);
                m_isMoving = false;
                m_scrollRect.velocity = Vector2.zero; // Stop inertia 
            }
            else
            {
                float t = m_movementTime / m_movementDuration;
                // This is start + delta * t * (2 - t), so at t = 0.5 the content has covered 75%
                // of the distance.
                float valueX = ((-m_movementDeltaX) * t * (t - 2.0f)) + m_movementStartX; // Quadratic easing
                PositionScrollX(valueX);
            }
        }
    }

    private void PositionScrollX(float x)
    {
        Vector3 pos = m_scrollViewContent.localPosition;
        pos.x = x;
        m_scrollViewContent.localPosition = pos;
    }

    public static void SetScreenShot(Texture2D texture)
    {
        s_inGameScreenShot = texture;
    }

    private void Share()
    {
        string shareLink = m_shareLink;

        // A null or empty link falls back to a fixed address.
        if(string.IsNullOrEmpty(shareLink))
        {
            shareLink = "http://share-gallery.example/";
        }

        NativeShare.PostImage(shareLink, m_textureToPost);
        Dispatcher.SendEvent("score", "score", m_score);
    }

    private IEnumerator RenderCellSnapShot(RectTransform cell)
    {
        // Waiting for the frame's end lets the canvas draw before capture, and the share happens
        // in the callback.
        yield return new WaitForEndOfFrame();
        UI.SnapShot.TakeCanvasSnapshot(cell, texture2d =>
        {
            m_textureToPost = texture2d;
            Share();
        });
    }

    public static PopupShareMoment ShowPopup(int score, string shareLink)
    {
        GameObject prefab = Resources.Load(PREFAB_NAME) as GameObject;
        GameObject go = Instantiate(prefab, UI.ScreenManager.Instance.GetCanvas().transform);
        
        // Placed last among its siblings so it draws on top.
        go.transform.SetAsLastSibling();

        s_popupGameObject = go;

        PopupShareMoment popUpWindow = go.GetComponent<PopupShareMoment>();
        popUpWindow.Initialize(score, shareLink);

        return popUpWindow;
    }

    public static void HidePopup()
    {
        if (s_popupGameObject != null)
        {
            Destroy(s_popupGameObject);
            s_popupGameObject = null;
        }
    }

    public void PressedCell(int index)
    {
        // Play Click sound
        AudioManager.Instance.PlayOneShot(BUTTON_PRESSED_AUDIO, (int)AudioManager.AudioType.UI_FX, 1.0f);

        ShareCell shareCell = m_shareCells[index];

        RectTransform content = m_scrollRect.content;
        RectTransform viewport = m_scrollRect.viewport;
        RectTransform cell = (RectTransform)shareCell.transform;

        // Disable scrollrect while cell positioned
        m_scrollRect.enabled = false;

        Vector3 pos = content.localPosition;
        // Lines the cell's local x up with half the viewport width; a cell at 1000 in a viewport
        // 800 wide gives content x -600.
        pos.x = -(cell.localPosition.x - (viewport.rect.width / 2.0f));
        content.localPosition = pos; // Pos cell in centre of viewport

        StartCoroutine(SendSharedImageAfterDelay(shareCell));
    }

    IEnumerator SendSharedImageAfterDelay(ShareCell shareCell)
    {
        yield return new WaitForSeconds(DELAY_BEFORE_SENDING_SHARE_MOMENT);
        // Yielding the nested coroutine means its capture request is made before the outro starts.
        yield return RenderCellSnapShot(shareCell.PartOfCellToBeRendered());
        
        AnimateOut();
    }

    public void PressedOutSide()
    {
        // Skips the outro, but OnDestroy still plays the cancel sound.
        Destroy(this.gameObject);
    }
    
    protected override void OnDestroy()
    {
        // This also runs when HidePopup destroys the popup after a share.
        AudioManager.Instance.PlayOneShot(MENU_CANCEL, (int)AudioManager.AudioType.UI_FX, 1.0f);
    }

    public void AnimateOut()
    {
        UI.UIAnimator animator = GetComponent<UI.UIAnimator>();
        if (animator != null)
        {
            // The outro calls HidePopup when it ends; with no UIAnimator, the popup stays open.
            animator.PlayAnimation(ANIM_OUTRO, HidePopup);
        }
    }
}
