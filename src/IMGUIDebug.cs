/*
 * Collects log text in named channels and draws it with IMGUI behind a toggle button at the right
 * edge of the screen. Channel 0, "UNITY", receives every Unity log message once Start subscribes
 * HandleLog, while Log appends to other channels and creates each one on first use. m_logNames and
 * m_logContents are parallel lists that stay aligned by index. Opening the panel pauses the game
 * by setting timeScale to 0, and closing it restores the saved scale.
 */
using System.Collections.Generic;
using UnityEngine;
using Application = UnityEngine.Application;
using Core.Utils;
using JetBrains.Annotations;

public class IMGUIDebug : BaseBehaviour {
	
	private const int TOGGLE_WIDTH = 25;

	private List<string> m_logNames = new List<string> { "UNITY" };
	private List<string> m_logContents = new List<string> { string.Empty };
	[SerializeField] private int	m_max = 16382;
    [SerializeField] Vector2		m_scrollPosition;
	private bool 					m_display;
	[SerializeField] private float 					m_timeScale;

	private bool m_started;

	private int m_indexToShow = -1;

    // Initialization
    protected override void Start()
	{
		m_started = true;
		
		Application.logMessageReceived += HandleLog;
		DontDestroyOnLoad(gameObject);
	}
	
	protected override void OnDestroy()
	{
		Application.logMessageReceived -= HandleLog;
	}
	
	private void HandleLog(string logString, string stackTrace, LogType type)	
	{
		m_logContents[0] += type.ToString() + " : " + logString + "\nStack Trace : " + stackTrace + "\n\n";
	}

	public void Log(string name, string log)
	{
		if( !m_logNames.Contains(name))
		{
			m_logNames.Add( name );
			// A new channel starts with the log itself, and later entries get a newline prepended.
			m_logContents.Add( log );
		}
		else
		{
			int index = m_logNames.IndexOf( name );
			string contents = m_logContents[index];
			contents += "\n" + log;
			m_logContents[index] = contents;
		}
	}

	private void OnGUI()
	{
		if (!m_started)
		{
			return;
		}

		ShowToggle();

		if (m_display)
		{
			ShowBody();
		}
	}

	private void ShowToggle()
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Space(Screen.width - TOGGLE_WIDTH);
		if (GUILayout.Button(string.Empty, GUILayout.Width(TOGGLE_WIDTH)))
		{
			m_display = !m_display;
			// A scale of zero is never saved, so reopening while the game is paused keeps the last
			// nonzero scale to restore.
			if (Time.timeScale != 0f)
			{
				m_timeScale = Time.timeScale;
			}
			Time.timeScale = m_display ? 0f : m_timeScale;
		}
		GUILayout.EndHorizontal();
	}
	
	private void ShowBody()
	{
		GUIStyle buttonStyle = GUI.skin.button;
		// The style comes from the shared skin, so the left alignment also applies to other
		// buttons drawn with it.
		buttonStyle.alignment = TextAnchor.MiddleLeft;
		m_indexToShow = GUILayout.SelectionGrid(m_indexToShow, m_logNames.ToArray(), 3, buttonStyle);

		if (m_indexToShow >= 0)
		{
			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

			string text = m_logContents[m_indexToShow];
			// The text is split into TextArea chunks of m_max characters. For example, 40000
			// characters with m_max 16382 gives chunks of 16382, 16382 and 7236.
			for (int i = 0; i < text.Length; i += m_max)
			{
				int amountToShow = m_max;
				if (i + amountToShow > text.Length)
				{
					amountToShow = text.Length - i;
				}
				GUILayout.TextArea(text.Substring(i, amountToShow));
			}
			GUILayout.EndScrollView();
		}
	}
}
