/*
 * Delivers data to registered observers when named game events, called triggers, fire with a value
 * that meets an observer's condition. FireTrigger stores the latest value for each trigger in a
 * fixed array and checks it against every observer. CheckTrigger notifies at once when the
 * interest has no screen or its screen is current. Otherwise it queues the notification until
 * SetCurrentScreen reaches that screen. A newly registered observer is checked against each
 * trigger already fired, so the session count that Init fires still reaches it.
 */
using UnityEngine;
using System.Collections.Generic;

using Core.Utils;

public class MenuObserver : MonoSingleton<MenuObserver>
{
	public enum Triggers
	{
		NONE = 0,
		SESSIONS_SINCE_UPDATE,
		TIMES_HIGHSCORE_BEATEN,
		SESSIONS_SINCE_RATING_NOT_NOW,
		COMPLETED_CHALLENGE,
		NUM_TRIGGERS,
	};

	private const string SESSIONS_SINCE_UPDATE_KEY = "sessions_since_update";

	/// <summary>
	/// Only the first nine ScreenID values, by number, are searched when parsing a screen name.
	/// </summary>
	private const int NUM_SCREENS = 9;

	public class Trigger
	{
		public Triggers trigger;
		public Operator operation;
		/// <summary>
		/// In an interest, -1 matches any fired value of the same trigger; see CheckTrigger.
		/// </summary>
		public float value = -1f;
	}

	public class Interest
	{
		public ScreenID screen;
		public object data;
		public Trigger trigger = new Trigger();
	}

	public class Observer
	{
		public string name;
		public IDelegate observerInterface;
		public Interest[] interests;
	}

	public interface IDelegate
	{
		void Notify(object data);
	}

	private class WaitingObserver
	{
		public string name;
		public IDelegate observerInterface;
		public object data;
		public ScreenID screen;
	}

	private ScreenID m_currentScreen;

	/// <summary>
	/// Indexed by trigger number and holding the last fired value of each; an entry stays null
	/// until that trigger first fires.
	/// </summary>
	private Trigger[] m_firedTriggers = new Trigger[(int)Triggers.NUM_TRIGGERS];

	private List<WaitingObserver> m_waitingObservers = new List<WaitingObserver>();

	public List<Observer> m_observers = new List<Observer>();

	protected override void Init() 
	{
		// Example: a stored count of 4 becomes 5 on the same version, while a new version restarts
		// it so this session counts as 1.
		int sessionsSinceUpdate = PlayerPrefs.GetInt(SESSIONS_SINCE_UPDATE_KEY, 0);
		if (DravoviaServer.Instance.IsNewVersion)
			sessionsSinceUpdate = 0;
		++sessionsSinceUpdate;
		FireTrigger(MenuObserver.Triggers.SESSIONS_SINCE_UPDATE, sessionsSinceUpdate);
		PlayerPrefs.SetInt(SESSIONS_SINCE_UPDATE_KEY, sessionsSinceUpdate);
	}

	public static Triggers GetTriggerFromString(string triggerString)
	{
		for (int i = 0; i < (int)Triggers.NUM_TRIGGERS; ++i)
		{
			Triggers trigger = (Triggers)i;
			if (trigger.ToString() == triggerString)
				return trigger;
		}
		// Unknown names, and the NUM_TRIGGERS name itself, fall back to NONE.
		return Triggers.NONE;
	}

	public static ScreenID GetScreenFromString(string screenString)
	{
		if (!string.IsNullOrEmpty(screenString))
		{
			for (int i = 0; i < NUM_SCREENS; ++i)
			{
				ScreenID screen = (ScreenID)i;
				if (screen.ToString() == screenString)
					return screen;
			}
		}
		return ScreenID.NONE;
	}

	public static Operator GetOperatorFromString(string operatorString)
	{
		if (operatorString == "==")
			return Operator.EQUAL;
		else if (operatorString == "<")
			return Operator.LESSTHAN;
		else if (operatorString == ">")
			return Operator.GREATER;

		// Any operator string not recognised above is treated as equality.
		return Operator.EQUAL;
	}

	public static Interest GenerateInterest(ScreenID screen, Triggers trigger, Operator operation = Operator.EQUAL, int value = -1, object data = null)
	{
		Interest interest = new Interest();
		interest.screen = screen;
		interest.data = data;

		Trigger triggerObj = new Trigger();
		triggerObj.trigger = trigger;
		triggerObj.operation = operation;
		triggerObj.value = value;

		interest.trigger = triggerObj;

		return interest;
	}

	public void RegisterInterests(Observer observer)
	{
		// Observers are matched by delegate reference, so registering the same delegate again
		// replaces its interests instead of adding an entry, and fired triggers are not replayed
		// for it.
		Observer existing = m_observers.Find((Observer item) =>
			{
				return item.observerInterface == observer.observerInterface;
			});

		if (existing != null)
			existing.interests = observer.interests;
		else
		{
			m_observers.Add(observer);
			for (int i = 0; i < m_firedTriggers.Length; ++i)
			{
				Trigger firedTrigger = m_firedTriggers[i];
				if (firedTrigger != null)
					CheckTrigger(firedTrigger, observer);
			}
		}
	}

	public void RemoveObserver(IDelegate observerInterface)
	{
		Observer observer = m_observers.Find((Observer item) =>
		{
			return item.observerInterface == observerInterface;
		});

		if (observer != null)
			m_observers.Remove(observer);
	}

	public void SetCurrentScreen(ScreenID screenID)
	{
		m_currentScreen = screenID;

		if (m_waitingObservers.Count > 0)
		{
			List<WaitingObserver> toRemove = new List<WaitingObserver>();
			for (int i = 0; i < m_waitingObservers.Count; ++i)
			{
				WaitingObserver observer = m_waitingObservers[i];
				if (observer.screen == screenID)
				{
					observer.observerInterface.Notify(observer.data);
					toRemove.Add(observer);
				}
			}

			// Removal happens after the loop so the list is not changed while it is being indexed.
			for (int i = 0; i < toRemove.Count; ++i)
			{
				m_waitingObservers.Remove(toRemove[i]);
			}
		}
	}

	public void FireTrigger(Triggers trigger, float value = -1f)
	{
		Trigger firedTrigger = null;
		if (m_firedTriggers[(int)trigger] == null)
		{
			firedTrigger = new Trigger();
			firedTrigger.trigger = trigger;
			firedTrigger.value = value;
			m_firedTriggers[(int)trigger] = firedTrigger;
		}
		else
		{
			firedTrigger = m_firedTriggers[(int)trigger];
			firedTrigger.value = value;
		}

		for (int i = 0; i < m_observers.Count; ++i)
		{
			CheckTrigger(firedTrigger, m_observers[i]);
		}
	}

	public void CheckTrigger(Trigger firedTrigger, Observer observer)
	{
		foreach (Interest interest in observer.interests)
		{
			Trigger trigger = interest.trigger;

			bool match = false;
			// Example: an interest with GREATER and value 3 matches a fired value of 5 but not 3.
			switch (trigger.operation)
			{
				case Operator.EQUAL:
					match = trigger.value == firedTrigger.value;
					break;

				case Operator.GREATER:
					match = firedTrigger.value > trigger.value;
					break;

				case Operator.LESSTHAN:
					match = firedTrigger.value < trigger.value;
					break;
			}
	
			// An interest for another trigger never fires, whatever the comparison gave.
			if (trigger.trigger == firedTrigger.trigger && (match || trigger.value == -1f))
			{
				if (interest.screen == ScreenID.NONE || m_currentScreen == interest.screen )
				{
					observer.observerInterface.Notify(interest.data);
				}
				else
				{
					// Each match on a screen that is not current adds a new entry, so firing the
					// same trigger twice before that screen is shown delivers the data twice.
					WaitingObserver waiting = new WaitingObserver();
					waiting.name = observer.name;
					waiting.screen = interest.screen;
					waiting.observerInterface = observer.observerInterface;
					waiting.data = interest.data;
					m_waitingObservers.Add(waiting);
				}
			}
		}
	}
}
