/*
 * Sends replay analytics events through Dispatcher: a click event with the method name, and a
 * share event with the method and the video id.
 */
using UnityEngine;
using Core.Manager;
using Core.Analytics;
using Core.Utils;

public class EveryplayManager : MonoSingleton<EveryplayManager> {

	protected override void Init()
	{
	}

	public bool StartRecording()
	{
		return false;
	}
	
	public bool StopRecording()
	{
		return false;
	}

	public void ShowRecording()
	{
	}

	public void SendReplayPressedAnalyticEvent( string method )
	{
		Dispatcher.SendEvent( "replay_moment_clicked", "method", method );
	}

	public void SendUploadAnalyticEvent( string method, int videoID )
	{
		// Two key-value pairs are sent here, so the Param array overload is used instead of the
		// single name-value form above.
		Dispatcher.SendEvent( "replay_moment_shared", new Dispatcher.Param[]
		{
			new Dispatcher.Param{ name = "method", value = method },
			new Dispatcher.Param{ name = "video_id", value = videoID },
		});
	}
}
