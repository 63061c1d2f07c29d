using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.Spiral
{
	/// <summary>
	/// The run's UI for GameManager: score, continue popup, game-over flash and restart button.
	/// </summary>
	public class UIManager : MonoBehaviour
	{
		public static UIManager instance;

		[SerializeField]
		private Text scoreText;

		[SerializeField]
		private ContinuePopup continuePopup;

		[SerializeField]
		private GameObject flash;

		[SerializeField]
		private GameObject restartButton;

		[SerializeField]
		private float flashDuration = 0.1f;

		void Awake ()
		{
			instance = this;
		}

		public void ShowContinueScreen (Action<bool> onRewardedVideoSuccess)
		{
			continuePopup.DOStart (onRewardedVideoSuccess);
		}

		public void UpdateScore (int score)
		{
			scoreText.text = score.ToString ();
		}

		/// <summary>
		/// Shows the flash, and hides it again after flashDuration.
		/// </summary>
		public void ShowFlash ()
		{
			flash.SetActive (true);
			Invoke ("HideFlash", flashDuration);
		}

		void HideFlash ()
		{
			flash.SetActive (false);
		}

		public void ActiveRestart (bool active)
		{
			restartButton.SetActive (active);
		}
	}
}
