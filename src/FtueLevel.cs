/*
 * Runs a scripted tutorial level on top of Level. All four shapes start unselectable and are
 * unlocked step by step, guided by a hand pointer and a message box. UI animations call the public
 * AnimEvent methods, which create the hand or box and allow selection, while HandleShapePressed
 * advances m_state. A first run goes from the intro to a free-for-all where shapes 2 to 4 open
 * together. After SetFailedFirstAttempt(true), the retry path opens shapes 1 to 4 one at a time,
 * each press moving the hand to the next shape.
 */
using System.Collections;
using UnityEngine;
using Core.Localisation;

public class FtueLevel : Level
{
	private const string ANIM_INTRO					= "Intro";
	private const string ANIM_STARTSTATE		    = "StartState";
	private const string ANIM_FIRSTBLOCKSMASHED	    = "FirstBlockSmashed";
	private const string ANIM_SECONDATTEMPT         = "SecondAttempt";

	/// <summary>
	/// Being static, the flag outlives this level instance, and Start reads it to choose between
	/// the intro and the retry path.
	/// </summary>
	private static bool s_failedFirstAttempt = false;

	[SerializeField]
	private GameObject m_prefabFtueMessageBox;

	[SerializeField]
	private Shape m_shape1 = null;

	[SerializeField]
	private Shape m_shape2 = null;

	[SerializeField]
	private Shape m_shape3 = null;

	[SerializeField]
	private Shape m_shape4 = null;

	private FtueMessageBox				m_ftueMessageBox;
	private State m_state;
	/// <summary>
	/// Must be set through SetMessageBoxContainer before Start or any box creation, since the retry
	/// branch of Start and CreateFtueMessageBox both use it.
	/// </summary>
	private Transform m_messageBoxContainer = null;

	public void SetMessageBoxContainer( Transform messageBoxContainer )
	{
		m_messageBoxContainer = messageBoxContainer;
	}

	private void CreateFtueMessageBox()
	{
		// Creating does nothing while a box exists, so callers that need new text remove the old
		// box first, as AnimEventStartRetrySecondAttempt does.
		if ( m_ftueMessageBox == null )
		{
			GameObject go		= GameObject.Instantiate( m_prefabFtueMessageBox );
			go.transform.SetParent( m_messageBoxContainer, false );
			m_ftueMessageBox	= go.GetComponent< FtueMessageBox >();
		}
	}

	private void RemoveFtueMessageBox()
	{
		if ( m_ftueMessageBox != null )
		{
			GameObject.Destroy( m_ftueMessageBox.gameObject );
			m_ftueMessageBox	= null;
		}
	}

	private enum State
	{
		STATE_INTRO,
		FIRST_BLOCK_SMASHED,
		LOST_TOO_MANY_BALLS,

		RETRY_FIRST_BLOCK,
		RETRY_SECOND_BLOCK,
		RETRY_THIRD_BLOCK,
		RETRY_FINAL_BLOCK,

		FINISHED,
		NUM_STATES,
	}

	public static void SetFailedFirstAttempt( bool failed )
	{
		s_failedFirstAttempt = failed;
	}

	protected override void Start()
	{
		base.Start();

		SetupShapeSelectionAllowed();

		// Check if we are going to retry or start a new game!
		if( s_failedFirstAttempt )
		{
			m_state = State.LOST_TOO_MANY_BALLS;
			// The retry path waits in LOST_TOO_MANY_BALLS; it only reaches RETRY_FIRST_BLOCK once
			// the retry box is closed or times out.
			m_uiAnimator.PlayAnimation( ANIM_SECONDATTEMPT, null, 0.0f, false );

			// Remove the first child of the message box container right away.
			GameObject.Destroy( m_messageBoxContainer.transform.GetChild( 0 ).gameObject );
		}
		else
		{
			m_state = State.STATE_INTRO;
			m_uiAnimator.PlayAnimation( ANIM_INTRO, null, 0.0f, false );
		}
	}

	private void SetupShapeSelectionAllowed()
	{
		m_shape1.SetSelectionAllowed( false );
		m_shape2.SetSelectionAllowed( false );
		m_shape3.SetSelectionAllowed( false );
		m_shape4.SetSelectionAllowed( false );
	}

	protected override bool AllowSelectBlockReminderHand()
	{
		// The reminder hand is allowed only in the free-for-all phase after the first smash, and
		// only where the base class also allows it.
		if ( base.AllowSelectBlockReminderHand() && m_state == State.FIRST_BLOCK_SMASHED )
		{
			return true;
		}
		return false;
	}

	protected override void HandleShapePressed( Shape shapePressed )
	{
		// Base handling runs first; presses in FIRST_BLOCK_SMASHED, LOST_TOO_MANY_BALLS or
		// FINISHED leave the state unchanged.
		base.HandleShapePressed( shapePressed );

		if ( m_state == State.STATE_INTRO )
		{
			RemoveFtueMessageBox();

			m_state = State.FIRST_BLOCK_SMASHED;
			m_uiAnimator.PlayAnimation( ANIM_FIRSTBLOCKSMASHED, null, 0.0f, false );
		}
		else if ( m_state == State.RETRY_FIRST_BLOCK )
		{
			// Each retry press unlocks the next shape and moves the hand there, e.g. pressing in
			// RETRY_FIRST_BLOCK opens shape 2.
			m_state = State.RETRY_SECOND_BLOCK;

			CreateFtueHand();
			m_ftueHand.SetPosition( m_shape2.transform.position );
			m_ftueHand.ShowAsFTUELoop();

			m_shape2.SetSelectionAllowed( true );
		}
		else if ( m_state == State.RETRY_SECOND_BLOCK )
		{
			m_state = State.RETRY_THIRD_BLOCK;

			CreateFtueHand();
			m_ftueHand.SetPosition( m_shape3.transform.position );
			m_ftueHand.ShowAsFTUELoop();

			m_shape3.SetSelectionAllowed( true );
		}
		else if ( m_state == State.RETRY_THIRD_BLOCK )
		{
			m_state = State.RETRY_FINAL_BLOCK;

			CreateFtueHand();
			m_ftueHand.SetPosition( m_shape4.transform.position );
			m_ftueHand.ShowAsFTUELoop();

			m_shape4.SetSelectionAllowed( true );
		}
		else if ( m_state == State.RETRY_FINAL_BLOCK )
		{
			m_state = State.FINISHED;
		}
	}

	public void AnimEventStartIntro()
	{
		CreateFtueHand();
		m_ftueHand.SetPosition( m_shape1.transform.position );
		m_ftueHand.ShowAsFTUELoop();

		CreateFtueMessageBox();
		m_ftueMessageBox.Initialise( TextManager.Get( "FTUE.Intro" ), false, null );

		m_shape1.SetSelectionAllowed( true );
	}

	public void AnimEventStartSmashRestFreeForAll()
	{
		CreateFtueMessageBox();
		// Closing this box removes it through RemoveFTUEBox; shapes 2 to 4 become selectable at
		// the same moment the box appears.
		m_ftueMessageBox.Initialise( TextManager.Get( "FTUE.SmashTheRest" ), false, RemoveFTUEBox );
        
        m_shape2.SetSelectionAllowed( true );
		m_shape3.SetSelectionAllowed( true );
		m_shape4.SetSelectionAllowed( true );
	}

	public void RemoveFTUEBox()
	{
		RemoveFtueMessageBox();
	}

	public void AnimEventStartRetrySecondAttempt()
	{
		RemoveFtueMessageBox();
		CreateFtueMessageBox();
		m_ftueMessageBox.Initialise( TextManager.Get( "FTUE.Retry" ), false, RetryMessageBoxClosed );

		m_messageBoxContainer.gameObject.SetActive( true );

		// The box is removed after 3 seconds even if never closed; ForceCloseBox and
		// RetryMessageBoxClosed set up the same first retry step.
		StartCoroutine( ForceCloseBox() );
	}

	private IEnumerator ForceCloseBox()
	{
		yield return new WaitForSeconds( 3.0f );

		RemoveFtueMessageBox();

		CreateFtueHand();
		m_ftueHand.SetPosition( this.m_shape1.transform.position );
		m_ftueHand.ShowAsFTUELoop();

		m_shape1.SetSelectionAllowed( true );

		m_state = State.RETRY_FIRST_BLOCK;
	}

	private void RetryMessageBoxClosed()
	{
		RemoveFtueMessageBox();

		CreateFtueHand();
		m_ftueHand.SetPosition( this.m_shape1.transform.position );
		m_ftueHand.ShowAsFTUELoop();

		m_shape1.SetSelectionAllowed( true );

		m_state = State.RETRY_FIRST_BLOCK;
	}
}
