/*
 * Sets up one map tile from the cup's completed level count. Levels beyond that count, or behind a
 * locked gate, are locked. The next level is highlighted or plays a delayed unlock animation.
 * Completed levels show their stars, animated in turn when that level was just played. The tile
 * also toggles a timer icon from the level settings, reports presses through a callback, and can
 * show up to three friends' pictures fetched through FB.API and a download. Awake must run before
 * Configure, which uses the animator that Awake caches.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Facebook;
using Core.Utils;
using Facebook.Unity;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class LevelTile : MonoBehaviour
{
    const string ANIM_LOCKED = "Locked";
    const string ANIM_ACTIVE = "Active";
    const string ANIM_HIGHLIGHTED = "Highlighted";
    const string ANIM_MASTERED = "Mastered";
    const string ANIM_STAR_1TO2 = "Star-1to2";
    const string ANIM_STAR_1TO3 = "Star-1to3";
    const string ANIM_STAR_2TO3 = "Star-2to3";
    const string ANIM_UNLOCKING = "Unlocking";
    const string ANIM_2STAR = "2Star";
    const string ANIM_STAR_1 = "Star - 1";
    const string ANIM_1STAR = "StarFill";

    const string ANIM_FULL = "Full";
    const string ANIM_EMPTY = "Empty";
    const float UNLOCK_DELAY = 1.2f;
    const float STAR_DELAY = 0.5f;
    const float BETWEEN_STARS_DELAY = 0.2f;

    [SerializeField] Text m_levelName;
    [SerializeField] Text m_debugLevelName;
    [SerializeField] Button m_button;
    [SerializeField] UIAnimator[] m_stars;
    [SerializeField] GameObject m_friendCellModel;
    [SerializeField] GameObject m_friendsContent;
    [SerializeField] Transform m_oneFriendContainer;
	[SerializeField] Transform[] m_twoFriendsContainers;
	[SerializeField] Transform[] m_threeFriendsContainers;
    [SerializeField] GameObject m_timer;
    
    int m_levelIndex;
    System.Action<int> m_onLevelClicked;
    System.Action m_onCompletedChunk;
    UIAnimator m_uiAnimator;

    public void Awake()
    {
        m_uiAnimator = GetComponent<UIAnimator>();
    }

    public void Configure(int levelIndex, string cupId, 
                            DravoviaServerObjects.DravoviaLevel levelSettings,
                            System.Action<int> onLevelClicked, 
                            System.Action onCompletedChunk, 
                            bool gateLocked)
    {
        int completedLevels = ChallengesDataManager.Instance.GetCompletedLevelCount(cupId);

        m_onLevelClicked = onLevelClicked;
        m_levelIndex = levelIndex;
        m_onCompletedChunk = onCompletedChunk;

        // With three completed levels, index 3 is the level to play next, indices above 3 are
        // locked and 0 to 2 show their stars.
        if (levelIndex > completedLevels || gateLocked)
        {
            m_uiAnimator.PlayAnimation(ANIM_LOCKED);
            m_button.interactable = false;
        }
        else if (levelIndex == completedLevels)
        {
            int previousLevelPlayed = LevelManager.Instance.GetJustPlayedLevel();
            int currentLastViewableLevelUnlock = DravoviaSaveManager.Instance.GetLastViewedLevelUnlock(cupId);
            // The unlock animation plays only for a level other than the first, directly after the
            // level just played, and newer than the last unlock seen. Having just played index 4
            // with last seen unlock 4, index 5 animates and is saved, so later visits only
            // highlight it.
            if (levelIndex != 0 && ((previousLevelPlayed + 1) == levelIndex) && (levelIndex > currentLastViewableLevelUnlock))
            {
                StartCoroutine(PlayAnimDelayed(m_uiAnimator, UNLOCK_DELAY, ANIM_UNLOCKING, "levelUnlocked"));
                DravoviaSaveManager.Instance.SetLastViewedLevelUnlock(cupId, levelIndex);
            }
            else
            {
                m_uiAnimator.PlayAnimation(ANIM_HIGHLIGHTED);
            }

            m_button.interactable = true;
        }
        else
        {
            int nStars = GetNumberStars(levelIndex, cupId);
            int justPlayed = LevelManager.Instance.GetJustPlayedLevel();
            // Stars animate only on the tile of the level that was just played.
            ConfigureStars(nStars, justPlayed == m_levelIndex);

            m_uiAnimator.PlayAnimation(ANIM_ACTIVE);
            m_button.interactable = true;
        }

        // Is there a timer (hidden when there are no settings)
        if (levelSettings == null)
            m_timer.gameObject.SetActive(false);
        else
            m_timer.gameObject.SetActive((levelSettings.challengeTimer > 0));

        m_levelName.text = (levelIndex + 1).ToString();
        m_debugLevelName.text = (levelIndex + 1).ToString();
    }

    /// <summary>
    /// Waits, then plays the sound and the animation together. Used for both the tile and its
    /// stars.
    /// </summary>
    IEnumerator PlayAnimDelayed(UIAnimator animator, float delay, string anim, string audio)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.Instance.PlayOneShot(audio, (int)AudioManager.StandardChannels.VoiceOver, 1.0f);
        animator.PlayAnimation(anim);
    }
    
    void ConfigureStars(int nStars, bool animated)
    {
        if (animated)
        {
            for (int i = 0; i < m_stars.Length; ++i)
            {
                if (i < nStars)
                {
                    // Stars fill one after another. The third starts after 0.5 + 0.2 × 2 = 0.9 s
                    // and plays the sound StarAwarded3.
                    float delay = STAR_DELAY + BETWEEN_STARS_DELAY * i;
                    StartCoroutine(PlayAnimDelayed(m_stars[i], delay, ANIM_1STAR, "StarAwarded" + (i + 1).ToString()));
                }
                else
                {
                    m_stars[i].PlayAnimation(ANIM_EMPTY);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_stars.Length; ++i)
            {
                // Without animation each star goes straight to its full or empty state.
                string anim = (i >= nStars) ? ANIM_EMPTY : ANIM_FULL;
                m_stars[i].PlayAnimation(anim);
            }
        }
    }

    void ConfigureAnims(int nStars, bool animated)
    {
        if (animated)
        {
            switch (nStars)
            {
            case 1:
                m_uiAnimator.PlayAnimation(ANIM_STAR_1, CompletedStarAnimation);
                break;
            case 2:
                m_uiAnimator.PlayAnimation(ANIM_STAR_1TO2, CompletedStarAnimation);
                break;
            case 3:
                m_uiAnimator.PlayAnimation(ANIM_STAR_1TO3, CompletedStarAnimation);
                break;
            default:
                break;
            }
        }
        else
        {
            m_uiAnimator.PlayAnimation(ANIM_ACTIVE);
        }
    }

    void CompletedStarAnimation()
    {
        if (m_onCompletedChunk != null)
        {
            m_onCompletedChunk();
        }
    }

    /// <summary>
    /// Static, so callers can read a level's stars without a tile.
    /// </summary>
    public static int GetNumberStars(int levelNumber, string cupId)
    {
        return ChallengesDataManager.Instance.GetLevelStars(cupId, levelNumber);
    }
    
    public void OnPressedCell()
    {
        // With no callback set, a press plays no sound and does nothing.
        if (m_onLevelClicked != null)
        {
            AudioManager.Instance.PlayOneShot("levelSelected", (int)AudioManager.StandardChannels.VoiceOver, 1.0f);
            m_onLevelClicked(m_levelIndex);
        }
    }

    void GenerateFriendCell(string friend, Transform parent)
    {
        GameObject instance = Instantiate(m_friendCellModel, parent);
        RawImage pic = instance.GetComponentInChildren<RawImage>();
        // Asks for the picture with redirect=false so that the response holds data.url rather than
        // the image, then downloads that URL.
        FB.API(friend + "/picture?type=square&redirect=false", HttpMethod.GET, result =>
        {
            // The reply can arrive after the tile is destroyed. Unity's object comparison makes
            // this != null false then, so the download is skipped, as it is on errors or
            // cancellation.
            if (this != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                IDictionary dict = result.ResultDictionary["data"] as IDictionary;
                string url = dict["url"] as string;
                StartCoroutine(FetchProfilePic(url, pic));
            }
        });
    }

    IEnumerator FetchProfilePic(string url, RawImage image)
    {
        using WWW www = new WWW(url);
        yield return www;
        image.texture = www.texture;
    }

    public void UpdateWithFriends(Dictionary<int, List<string>> friendsOnMap)
    {
        // Hidden first, so a tile with no login or no friends at its level shows nothing.
        m_friendsContent.SetActive(false);
        if (FacebookHelper.IsLoggedIn() && friendsOnMap.ContainsKey(m_levelIndex))
        {
            List<string> friends = friendsOnMap[m_levelIndex];
            if (friends != null && friends.Count > 0)
            {
                m_friendsContent.SetActive(true);

                // One or two friends use their own layouts. Three or more fill the three-slot
                // layout with the first three entries.
                switch (friends.Count)
                {
                    case 1:
                        GenerateFriendCell(friends[0], m_oneFriendContainer);
                        break;
                    case 2:
                        GenerateFriendCell(friends[0], m_twoFriendsContainers[0]);
                        GenerateFriendCell(friends[1], m_twoFriendsContainers[1]);
                        break;
                    default:
                        GenerateFriendCell(friends[0], m_threeFriendsContainers[0]);
                        GenerateFriendCell(friends[1], m_threeFriendsContainers[1]);
                        GenerateFriendCell(friends[2], m_threeFriendsContainers[2]);
                        break;
                }
            }
        }
    }
}
