/*
 * Shows a continue prompt with a countdown of 3, 2, 1, 0, then reports false through the stored
 * callback and hides itself. OnYes logs a warning and also ends in OnNo, so every path reports
 * false.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;

namespace TalroDor.Spiral
{
    public class ContinuePopup : MonoBehaviour
    {
        private static readonly string VerySimpleAdsURL = "http://u3d.as/oWD";

        [SerializeField]
        private GameObject continuePopup;

        [SerializeField]
        private Text textCountDown;

        /// <summary>
        /// This is set in DOStart and cleared by the first OnNo after it is invoked, so later OnNo
        /// calls don't invoke it again.
        /// </summary>
        private Action<bool> _onRewardedVideoSuccess;

        public void DOStart(Action<bool> onRewardedVideoSuccess)
        {
            // The object is activated first because a coroutine can't be started on an inactive
            // GameObject.
            gameObject.SetActive(true);

            _onRewardedVideoSuccess = onRewardedVideoSuccess;
            continuePopup.SetActive(true);
            textCountDown.gameObject.SetActive(false);

            StartCoroutine(CountDown());
        }

        public void HOME()
        {
            Application.LoadLevel("menu");
        }

        public void OnYes()
        {
            // Stopping coroutines keeps the countdown from finishing after an answer has been
            // given.
            StopAllCoroutines();
            Debug.LogWarning("You can't use the continue popup, To show ads, please have a look at Very Simple Ad on the Asset Store, or go to this link: " + VerySimpleAdsURL);
            OnNo();
        }

        public void OnNo()
        {
            if (_onRewardedVideoSuccess != null)
            {
                _onRewardedVideoSuccess(false);
            }
            _onRewardedVideoSuccess = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Each number shows for half a real second, about two seconds in total, and time scale
        /// doesn't affect it. A 0.1 s yoyo tween scales the text up 1.2× and back.
        /// </summary>
        private IEnumerator CountDown()
        {
            textCountDown.gameObject.SetActive(true);
            int count = 3;

            while (count >= 0)
            {
                textCountDown.transform.DOScale(textCountDown.transform.localScale * 1.2f, 0.1f).SetLoops(2, LoopType.Yoyo);
                textCountDown.text = count.ToString();
                yield return new WaitForSecondsRealtime(0.5f);
                count--;
            }

            textCountDown.gameObject.SetActive(false);

            continuePopup.SetActive(true);

            // Letting the countdown run out counts as declining.
            OnNo();
        }
    }
}
