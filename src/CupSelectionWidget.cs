using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Audio;
using Core.Utils;
using DG.Tweening;
using Evrario.Utils;

public class CupSelectionWidget : DravoviaBaseBehaviour, CupCell.IDelegate {

	public interface IDelegate {
		void CupSelectionChanged ();
	}

	[SerializeField] private CupCell m_buttonCupPrefab;
    
	[SerializeField] private Transform m_cupGridContainer;
	[SerializeField] private ScrollRect m_cupScrollView;
	[SerializeField] private RectTransform m_cupScrollContent;

	[SerializeField] private ScrollViewHelpers m_cupScrollHelpers;

	private List<CupCell> m_cupCells = new List<CupCell>();
	private int m_activeCup;

	private CupCell m_prevCup;

	private const string BIG_ANIM = "Big";
	private const string SMALL_ANIM = "Small";
	private const string SCALE_DOWN_ANIM = "ScaleDown";
	private const string SCALE_UP_ANIM = "ScaleUp";

	private const float MIN_VEL = 150f;

	private bool m_allowSnap = true;

    private const string SFX_SELECT_CUP = "selectCup";

	private bool m_arChallenges = false;
    private bool m_endless = false;

	private IDelegate m_delegate;
    
    public void Initialise (bool isAR, bool endless, IDelegate myDel)
	{
		m_delegate = myDel;
		m_arChallenges = isAR;
        m_endless = endless;

        SetBufferAtEndsOfScrollView ();

        CreateCupGrid ();
        GetActiveCup ();

		for(int i = 0; i < m_cupCells.Count; ++i) {
			if(m_cupCells [i].GetActive ()) {
				//make it big
				m_prevCup = m_cupCells [i];
				m_cupCells [i].PlayAnim (BIG_ANIM);
			} else {
				m_cupCells [i].PlayAnim (SMALL_ANIM);
			}
		}
    }

	//ensures the scroll position can go right up to the end on both ends
	private void SetBufferAtEndsOfScrollView () 
	{
		GridLayoutGroup grid = m_cupGridContainer.gameObject.GetComponent<GridLayoutGroup> ();

		if (grid != null) {

			RectOffset padd = grid.padding;

			int screenWidth = Screen.width;
			padd.left = screenWidth / 2;
			padd.right = screenWidth / 2;

			grid.padding = padd;
		}
	}

	public int GetActiveCupIndex ()
	{
		return m_activeCup;
	}

	public Cup GetActiveCup (bool isAr)
	{
		Cup[] cups = LevelManager.Instance.GetCups (isAr);

		int index = GetActiveCupIndex ();
		Cup activeCup = cups [index];

		return activeCup;
	}

	public void RefreshConfigure ()
	{
		CreateCupGrid ();
		RefreshConfigureCups ();
	}

	protected override void Update ()
	{
		if (Input.GetMouseButton (0)) {
			m_allowSnap = false;
		} else {
			m_allowSnap = true;
		}
	}

	public void ChangedToARMode()
	{
		foreach(CupCell curr_cup in m_cupCells)
		{
			Destroy(curr_cup.gameObject);
		}

		m_cupCells.Clear();
	}

	private void CreateCupGrid ()
	{
		Cup[] cups = LevelManager.Instance.GetCups (m_arChallenges);

		//There is only 1 cup in AR Mode
		if (m_arChallenges && m_cupCells.Count >= 1) {
			
		} else {
			for (int i = 0; i < cups.Length; ++i) {

				CupCell cupCell = Instantiate (m_buttonCupPrefab, m_cupGridContainer, false);
				cupCell.Configure (this, cups [i], i, i == m_activeCup, m_arChallenges);
				m_cupCells.Add (cupCell);
			}
		}

		//update the scrollview size
		LayoutRebuilder.ForceRebuildLayoutImmediate (m_cupGridContainer as RectTransform);

		RectTransform rt = m_cupGridContainer.transform as RectTransform;

		Vector2 cs = m_cupScrollView.content.sizeDelta;
		cs.x = rt.sizeDelta.x;
		//Since we've only got one "cup" we'll get approx half the width we'd normally have, so just double it
		//This assumes there's a cup menu entry to the right of the single cup we're using
		if(m_arChallenges)
        {
            cs.x = cs.x / 2.0f;
        }

		m_cupScrollView.content.sizeDelta = cs;
    }

    private void RefreshConfigureCups ()
	{
		Cup[] cups = LevelManager.Instance.GetCups (m_arChallenges);

		for (int i = 0; i < cups.Length; ++i) {
			CupCell cupCell = m_cupCells [i]; 
			cupCell.Configure (this, cups [i], i, i == m_activeCup, m_arChallenges);
		}

		//tell the ui about changes
		m_delegate.CupSelectionChanged();

		for (int i = 0; i < m_cupCells.Count; ++i) {

			if (m_cupCells [i].GetActive() && m_cupCells [i] != m_prevCup) {

				//Reset the size of the previously active cup
				m_prevCup.PlayAnim (SCALE_DOWN_ANIM);

				//Centre & make the cup you are on bigger
				m_cupCells [i].PlayAnim (SCALE_UP_ANIM);

				//record this cup
				m_prevCup = m_cupCells [i];
                
			    AudioManager.Instance.PlayOneShot(SFX_SELECT_CUP, 2);
			}
		}
    }

	public void StartSelectedCupFalling()
	{
		int cupIndex = LevelManager.Instance.GetCurrentCupIndex();
		CupCell c = m_cupCells[cupIndex];
		c.MakeCupFall();
    }

    private void CenterOnActiveCup ()
	{
		CenterOnCupAtIndex (m_activeCup);
	}

	private void CenterOnCupAtIndex (int index)
	{
		m_activeCup = index;
		Cup[] cups = LevelManager.Instance.GetCups (m_arChallenges);

		for (int i = 0; i < cups.Length; ++i) {
			
			if (i == m_activeCup) {

				CupCell cupCell = m_cupCells [i];
				RectTransform rt = cupCell.transform as RectTransform;

				float posX = rt.localPosition.x;

				RectTransform scrollRt = m_cupScrollView.gameObject.transform as RectTransform;
				float scrollHalfContainerWidth = scrollRt.rect.width * 0.5f;
				float factor = scrollHalfContainerWidth - posX;

				float maxFactor = scrollRt.rect.width - m_cupScrollContent.rect.width;
				if (factor > maxFactor && factor < 0) {
					if (m_allowSnap == false) {
						m_cupScrollHelpers.StopScrolling ();
					} else {
						m_cupScrollHelpers.ScrollToPositionX (factor);
					}
				}

				break;
			}
		}
	}

	public void CupPurchased ()
	{
		Cup activeCup = LevelManager.Instance.GetCurrentCup ();

		DravoviaSaveManager.Instance.SetActiveCup (m_arChallenges, m_endless, activeCup.Identifier);

		RefreshConfigureCups ();
	}

	public void ScrollViewDidScrollCup (Vector2 scrollPos) 
	{
		Vector2 vel = m_cupScrollView.velocity;

		if (vel.x != 0f) {
			if (Mathf.Abs (m_cupScrollView.velocity.x) < MIN_VEL) {
				//velocity low so check what centered cup is
				RectTransform scrollRt = m_cupScrollView.gameObject.transform as RectTransform;
				float scrollviewCenter = scrollRt.rect.width * 0.5f - m_cupScrollView.content.transform.localPosition.x;

				Cup [] cups = LevelManager.Instance.GetCups(m_arChallenges);

				for (int i = 0; i < cups.Length; ++i) {

					Cup cup = cups [i];
					CupCell cupCell = m_cupCells [i];

					RectTransform rt = cupCell.transform as RectTransform;

					float halfWidth = rt.rect.width * 0.5f;
					if(scrollviewCenter >= rt.localPosition.x - halfWidth) {
						if (scrollviewCenter <= rt.localPosition.x + halfWidth) {

							if (m_activeCup != i) {
								//if we're in ARChallenge mode, there is only 1 cup, so we need to perform extra actions
								if (m_arChallenges) {
									//tell the save manager to update the current cup
									DravoviaSaveManager.Instance.SetActiveCup (m_arChallenges, m_endless, cup.Identifier);
								}

								//calling level manager
								LevelManager.Instance.SetCurrentCupIndex (i);

								//tell the ui about changes
								m_delegate.CupSelectionChanged();
							}

							//cup is in middle of the screen so center on it
							CenterOnCupAtIndex (i);

							if (m_arChallenges == false) {
								//cup is in the middle
								BallPhysics (i);
							}

							RefreshConfigureCups ();
							break;
						}
					}
				}
			}
		}
	}

	private void BallPhysics (int index)
	{
		m_activeCup = index;

		Cup[] cups = LevelManager.Instance.GetCups (m_arChallenges);

		//turn off physics on the other barrels of balls
		for (int i = 0; i < cups.Length; ++i) {
			BallSpawner ballSpawner = m_cupCells [i].GetSpawner ();

			if(ballSpawner) {

				Rigidbody2D rigidBody;

				if (i == m_activeCup) {
					foreach (Transform t in ballSpawner.transform) {
						rigidBody = t.GetComponent<Rigidbody2D> ();
						rigidBody.simulated = true;
					}
				} else {
					foreach (Transform t in ballSpawner.transform) {
						rigidBody = t.GetComponent<Rigidbody2D> ();
						rigidBody.simulated = false;
					}
				}
			}
		}
    }
    
	private void GetActiveCup ()
	{
		CenterOnCupAtIndex (m_activeCup);
		LevelManager.Instance.SetCurrentCupIndex (m_activeCup);
	}
}
