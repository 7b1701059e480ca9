/*
 * Shows a tilt tutorial hint that hides itself after a duration from the game settings, or earlier
 * when a shape is pressed or the pause event fires. OnShow starts the timer coroutine and keeps a
 * reference so an early removal can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evrario.Utils;
using Evrario.Tween;
using Evrario.Accel;
using DravoviaServerObjects;
using UnityStandardAssets.CrossPlatformInput;
using GameAnalyticsSDK;

using Core.Utils;
using Core.Messaging;

public class FTUEPhoneTilt : BaseBehaviour
{
    #region unity methods
    protected override void Awake()
    {
        // Cached settings are replaced on each settings update, so AutoHide reads the latest
        // duration when OnShow starts it.
        m_settings = DravoviaGameSettingsManager.Instance.GetGameSettings();

        GameplayEvents.ShapePressed += HandleShapePressed;
        GameplayEvents.GamePaused += HandlePause;
        EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
    }

    public void OnShow()
    {
        m_hide = AutoHide();
        StartCoroutine(m_hide);
    }

    protected override void OnDestroy()
    {
        // Unsubscribing keeps these events from calling back into a destroyed instance.
        GameplayEvents.ShapePressed -= HandleShapePressed;
        GameplayEvents.GamePaused -= HandlePause;
        EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
    }

    #endregion // unity methods

    #region private methods

    private void HandleRecievedGameSettings()
    {
        m_settings = DravoviaGameSettingsManager.Instance.GetGameSettings();
    }

    private void HandleShapePressed(Shape shapePressed)
    {
        Remove();
    }

    private void HandlePause(bool pause)
    {
        // Either pause value, true or false, removes the hint.
        Remove();
    }

    private void Remove()
    {
        // Unity's object bool check is false for a destroyed object, so it is not deactivated
        // then.
        if (gameObject)
        {
            gameObject.SetActive(false);
        }

        if (m_hide != null)
        {
            StopCoroutine(m_hide);
        }
    }

    #endregion // private methods

    #region coroutines

    IEnumerator AutoHide()
    {
        yield return new WaitForSeconds((float)m_settings.m_accelSettings.tiltFTUEDuration);
        Remove();
    }

    #endregion // coroutines

    /// <summary>
    /// Null until OnShow runs, so Remove skips StopCoroutine before that.
    /// </summary>
    private IEnumerator m_hide;

    DravoviaServerObjects.DravoviaGameSettings m_settings;
}
