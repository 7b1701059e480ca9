/*
 * The gameplay's static events; each Send method invokes its event synchronously when it has
 * subscribers.
 */
using System;

public class GameplayEvents
{
	/// <summary>
	/// The game is paused (true) or resumes (false): a popup or the spinner holds the level still.
	/// </summary>
	public static event Action<bool> GamePaused;

	/// <summary>
	/// Whether the player may tap the level's shapes.
	/// </summary>
	public static event Action<bool> SetInteraction;

	/// <summary>
	/// A shape was tapped by the player.
	/// </summary>
	public static event Action<Shape> ShapePressed;

	/// <summary>
	/// The cup reached the level's finish.
	/// </summary>
	public static event Action LevelFinished;

	/// <summary>
	/// The level's play is over (won, lost or quit); effects that run during play stop.
	/// </summary>
	public static event Action PlayableGameplayFinished;

	/// <summary>
	/// An action that needs the server found no connection; the no-connection popup shows.
	/// </summary>
	public static event Action<bool> ShowNoConnection;

	public static void SendGamePausedEvent(bool paused)
	{
		if (GameplayEvents.GamePaused != null)
		{
			GameplayEvents.GamePaused(paused);
		}
	}

	public static void SendShapeInteractionEvent(bool allowed)
	{
		if (GameplayEvents.SetInteraction != null)
		{
			GameplayEvents.SetInteraction(allowed);
		}
	}

	public static void SendShapePressedEvent(Shape shape)
	{
		if (GameplayEvents.ShapePressed != null)
		{
			GameplayEvents.ShapePressed(shape);
		}
	}

	public static void SendLevelFinishedEvent()
	{
		if (GameplayEvents.LevelFinished != null)
		{
			GameplayEvents.LevelFinished();
		}
	}

	public static void SendPlayableGameplayFinishedEvent()
	{
		if (GameplayEvents.PlayableGameplayFinished != null)
		{
			GameplayEvents.PlayableGameplayFinished();
		}
	}

	public static void SendShowNoConnection(bool show)
	{
		if (GameplayEvents.ShowNoConnection != null)
		{
			GameplayEvents.ShowNoConnection(show);
		}
	}
}
