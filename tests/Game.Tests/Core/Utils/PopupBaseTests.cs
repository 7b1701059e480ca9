/*
 * Exercises PopupBase's shared tracking of open popups. ShowPopup opens a prefab with a callback
 * that gets an int answer, collected in m_answers; IsTherePopupActive and NumPopupsActive follow
 * opens and closes, the system back key closes a popup only when one is open, and closed popups
 * are destroyed a couple of frames later.
 */
using System.Collections.Generic;
using Core.Audio;
using Core.Events;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Core.Utils
{
    public class PopupBaseTests : EngineTest
    {
        private readonly List<int> m_answers = new List<int>();

        [Fact]
        public void YesNoPopupAnswersItsCallbackAndCloses()
        {
            PopupYesNo popup = PopupBase.ShowPopup<PopupYesNo>(PopupYesNo.PREFAB_NAME, m_answers.Add);
            popup.Init("Quit?", "Your progress is saved.");
            Assert.True(PopupBase.IsTherePopupActive());
            // TextsOf includes inactive children, so a button label counts even if hidden.
            Assert.Contains("Yes", TextsOf(popup));

            popup.PressedNo();
            Assert.Equal(new[] { PopupYesNo.NO }, m_answers);
            Assert.False(PopupBase.IsTherePopupActive());
            Engine.Frames(2);
            // A destroyed Unity object compares equal to null; the two frames let the destroy take
            // place.
            Assert.True(popup == null);
        }

        [Fact]
        public void BackKeyClosesTheOnlyPopup()
        {
            PopupNoConnection first = PopupBase.ShowPopup<PopupNoConnection>(PopupNoConnection.PREFAB_NAME, m_answers.Add);
            PopupNoConnection second = PopupBase.ShowPopup<PopupNoConnection>(PopupNoConnection.PREFAB_NAME, m_answers.Add);
            GeneralEvents.SendSystemBackPressedEvent();
            // With two popups open, the back key closes neither.
            Assert.Equal(2, PopupBase.NumPopupsActive());

            second.OnClosePressed();
            // Closing with its button answers 0.
            Assert.Equal(new[] { 0 }, m_answers);
            GeneralEvents.SendSystemBackPressedEvent();
            // With one popup left, the back key closes it.
            Assert.Equal(0, PopupBase.NumPopupsActive());
            Engine.Frames(2);
            Assert.True(first == null && second == null);

            // Closed popups no longer listen to the back key.
            GeneralEvents.SendSystemBackPressedEvent();
            Assert.Equal(0, PopupBase.NumPopupsActive());
        }

        [Fact]
        public void GameNoConnectionPopupChimesAndHides()
        {
            PopupNoConnectionDravovia popup = Object.Instantiate(Resources.Load<PopupNoConnectionDravovia>(PopupNoConnectionDravovia.PREFAB_NAME));
            // Creating the game's popup starts a sound on the sound-effects channel.
            Assert.True(AudioManager.Instance.GetChannel((int)AudioManager.StandardChannels.SoundEffects).Source.isPlaying);

            popup.OnOkayPressed();
            // The okay button deactivates the popup's object.
            Assert.False(popup.gameObject.activeSelf);
        }

        /// <summary>
        /// Passing true collects Text from inactive children too.
        /// </summary>
        private static List<string> TextsOf(Component popup)
        {
            List<string> texts = new List<string>();
            foreach (Text text in popup.GetComponentsInChildren<Text>(true))
                texts.Add(text.text);
            return texts;
        }
    }
}
