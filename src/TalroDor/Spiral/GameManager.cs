/*
 * Runs the spiral game loop and its end-of-run flow. Update runs the current mode. In normal mode
 * it raises OnDoAction every frame, which drives Controller. Start raises OnStartGame to launch
 * the Character, and it answers the Character's OnEndSpiral by spawning the next spiral with
 * random holes and spikes. A failure pauses travel and asks for a rewarded ad. The answer either
 * revives the ball or leads to the death animation and then EndGameOver, which stops the loop and
 * saves the scores.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

namespace TalroDor.Spiral
{
	public class GameManager : MonoBehaviour
	{
		public static GameManager instance;

		public delegate void StartGame();
		public event StartGame OnStartGame;

		public delegate void DoActionEvent();
		public event DoActionEvent OnDoAction;

		/// <summary>
		/// Switched between DoActionNormal and DoActionIdle by the SetMode methods.
		/// </summary>
		private Action DoAction;

        [SerializeField]
        private GameObject spiralPrefab;

        [SerializeField]
        private GameObject continueUI;

		[SerializeField]
		private Transform SpiralParent;

		[SerializeField]
		private GameObject character;

        [SerializeField]
        private List<GameObject> Spiral;

		[SerializeField]
		private float gameOverDuration = 1f;

		[SerializeField]
		private float shakeDuration = 0.5f;

		[SerializeField]
		private float shakeStrength = 2f;

		[SerializeField]
		private int shakeVibration = 10;

		[SerializeField]
		private float shakeRandomness = 45f;

		[SerializeField]
		private int nHolePerSpiral = 1;

		[SerializeField]
		private int nSpikesForSpiral = 1;

        [SerializeField]
        int gems;
        [SerializeField]
        Text gemsTxt;

        private int currentScore;

		private bool hasAlreadyRevivedOnce = false;

		public GameObject[] balls;

        void Awake()
		{
			// The first instance is kept and any later duplicate destroys its own GameObject.
			if (instance == null)
			{
				instance = this;
			}
			else if (instance != this)
			{
				Destroy(gameObject);
			}

            // The frame rate and physics step are both 60 per second. The maximum frame delta is
            // capped at 1/12 s.
            Application.targetFrameRate = 60;
            Time.fixedDeltaTime = 1.0f / 60f;
            Time.maximumDeltaTime = 1.0f / 12f;
        }

        public void AddGems(int i)
        {
            gems = gems + i;
            gemsTxt.text = "" + gems;
        }

        void Start()
		{
			// Idle is set first, then InitGame switches to normal after raising OnStartGame.
			// Character subscribes in its Awake, so the event reaches it.
			SetModeIdle();
			InitGame();

             // Removing before adding keeps one subscription.
             character.GetComponent<Character>().OnEndSpiral -= OnEndSpiral;
            character.GetComponent<Character>().OnEndSpiral += OnEndSpiral;
            // The activeShip index, default 0, selects which ball model is shown.
            balls[PlayerPrefs.GetInt("activeShip", 0)].SetActive(true);
        }

		void OnEndSpiral ()
		{
			// Character raises this before reading the next spiral, so the spawn lands in time.
			// The new spiral sits a fixed height below the last spiral in the list.
			Vector3 position = character.GetComponent<Character>().Spirals[character.GetComponent<Character>().Spirals.Count - 1].transform.position;
			position.y -= 3.8494f;
			GameObject spiral = Instantiate(spiralPrefab, position, Quaternion.identity, SpiralParent);

			List<Transform> floors = new List<Transform>();

			foreach (Transform child in spiral.transform)
			{
				if (child.CompareTag(Consts.TAG_FLOORVISIBLE))
				{
					floors.Add(child);
				}
			}

			// Each hole disables one random FloorVisible renderer, which is what CheckFloor treats
			// as a hole. Removing the floor from the list keeps later picks off it. The spawn
			// needs at least nHolePerSpiral + nSpikesForSpiral such floors, or indexing an empty
			// list throws.
			for (int i = 0; i < nHolePerSpiral; i++)
			{
				int floorHoled = UnityEngine.Random.Range(0, floors.Count);
				floors[floorHoled].GetComponent<MeshRenderer>().enabled = false;
				floors.RemoveAt(floorHoled);
			}

			for (int i = 0; i < nSpikesForSpiral; i++)
			{
				int floorSpiked = UnityEngine.Random.Range(0, floors.Count);
				// A spike is the floor's first child, switched on.
				floors[floorSpiked].GetChild(0).gameObject.SetActive(true);
				floors.RemoveAt(floorSpiked);
			}

			
			character.GetComponent<Character>().Spirals.Add(spiral.transform);

			// The name uses the list index, so the fifth spiral becomes Spiral_4.
			spiral.name = "Spiral_" + character.GetComponent<Character>().Spirals.IndexOf(spiral.transform);
		}

		void InitGame()
		{
			LaunchGame();
			currentScore = 0;
		}

		void LaunchGame()
		{
			if (OnStartGame != null)
			{
				OnStartGame();
			}

			SetModeNormal();
		}

		public void RestartGame()
		{
			// Reloading the active scene rebuilds every object and resets all per-run state.
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}

		/// <summary>
		/// This runs when the camera shake completes.
		/// </summary>
		private void LoseGame()
		{
			ReportScoreToLeaderboard (PlayerPrefs.GetInt (Consts.PLAYERPREFS_HIGHSCORE, 1));
			ShowAds();
		}

		private void ReportScoreToLeaderboard(int p)
		{
			// The counter cycles 0→1→2→3. On the call that finds 3, it prints the notice and
			// resets, so the notice appears every fourth call.
			if (PlayerPrefs.GetInt("VERY_SIMPLE_LEADERBOARD_COUNT", 0) < 3)
			{
				PlayerPrefs.SetInt("VERY_SIMPLE_LEADERBOARD_COUNT", PlayerPrefs.GetInt("VERY_SIMPLE_LEADERBOARD_COUNT", 0) + 1);
				PlayerPrefs.Save();
			}
			else
			{
				print("Get very simple Leaderboard to use it : " + VerySimpleLeaderboardURL);
				PlayerPrefs.SetInt("VERY_SIMPLE_LEADERBOARD_COUNT", 0);
				PlayerPrefs.Save();
			}
		}

		static readonly string VerySimpleLeaderboardURL = "http://u3d.as/qxf";
		static readonly string VerySimpleAdsURL = "http://u3d.as/oWD";
        public void ShowAds()
        {
			Debug.LogWarning("To show ads, please have a look at Very Simple Ad on the Asset Store, or go to this link: " + VerySimpleAdsURL);
        }

		private void CheckAdAvailable(Action<bool> rewardedVideoSuccess)
		{

			// With a rewarded video ready, the continue screen decides. Otherwise the callback
			// hears false at once, so the run ends as the death that caused it.
			if(AdsManager.Instance.IsRewardedRady())
			{
						UIManager.instance.ShowContinueScreen(rewardedVideoSuccess);
			}
			else {
				rewardedVideoSuccess(false);
			}
			
		}

		void Update()
		{
			// Update runs only the current mode, so idle stops the per-frame event.
			if (DoAction != null)
			{
				DoAction();
			}
		}

		void DoActionIdle ()
		{

		}
			public void OnSucceed()
			{
				currentScore++;
				// The score is pushed to the UI and a sound plays on each scoring trigger.
				UIManager.instance.UpdateScore(currentScore);
				SoundManager.instance.onScoreSource.Play();
			}

		public void DOGameOver(bool killedByObstacle)
		{
			// The Controller lives on the character's first child.
			character.transform.GetChild(0).GetComponent<Controller>().DeathAnimation(killedByObstacle);
			continueUI.SetActive(false);
		}

		public void EndGameOver()
		{
			
			// Stopping coroutines and going idle freezes the per-frame loop before the end effects
			// play.
			StopAllCoroutines();
			SetModeIdle();

			Camera.main.DOShakeRotation(shakeDuration, shakeStrength, shakeVibration, shakeRandomness)
				  .OnComplete(LoseGame);

			UIManager.instance.ShowFlash();

			// The best score only rises. With no saved value, GetInt returns 0.
			int highScore = PlayerPrefs.GetInt (Consts.PLAYERPREFS_HIGHSCORE);
			if (currentScore > highScore)
			{
				PlayerPrefs.SetInt (Consts.PLAYERPREFS_HIGHSCORE, currentScore);
			}

			PlayerPrefs.SetInt(Consts.PLAYERPREF_LAST_SCORE, currentScore);

			// The restart button appears after gameOverDuration.
			StartCoroutine(GameOverCoroutine());
            balls[PlayerPrefs.GetInt("activeShip", 0)].SetActive(false);
            // The run's gems are added to the saved coin total.
            PlayerPrefs.SetInt("totalcoins",PlayerPrefs.GetInt("totalcoins",0) + gems);
        }

		public void OnFail(bool killedByObstacle)
		{
			// Travel is paused before the ad check, so the character holds still while waiting for
			// the answer.
			character.GetComponent<Character>().moveTween.Pause();

			CheckAdAvailable((rewardedVideoSucess) =>
			{
				// A revive resumes travel and gives the Controller its invincible window.
				// Otherwise the death animation starts.
				if (rewardedVideoSucess)
				{
					hasAlreadyRevivedOnce = true;
					character.GetComponent<Character>().moveTween.Play();
					character.transform.GetChild(0).GetComponent<Controller>().ResumeController();
				}
				else
				{
					DOGameOver(killedByObstacle);
				}
			});
		}

		void DoActionNormal()
		{
			if (OnDoAction != null)
			{
				// Controller.OnDoAction is subscribed here, so this is its per-frame call.
				OnDoAction();
			}
		}

		void SetModeNormal()
		{
			DoAction = DoActionNormal;
		}

		void SetModeIdle()
		{
			DoAction = DoActionIdle;
		}

		private IEnumerator GameOverCoroutine()
		{
			yield return new WaitForSeconds(gameOverDuration);
			UIManager.instance.ActiveRestart(true);
		}

		public void WatchVideo()
		{

			if (AdsManager.Instance.IsRewardedRady())
			{
				// Complete runs on success, and both other outcomes go to Fail, whose body is
				// empty.
				AdsManager.Instance.ShowAdRewardedVideo(Complete, Fail, Fail);
			}


		} 

		void Complete()
		{			
			// This does the same as the revive branch of OnFail and also hides the continue UI.
			character.GetComponent<Character>().moveTween.Play();
			character.transform.GetChild(0).GetComponent<Controller>().ResumeController();
			hasAlreadyRevivedOnce = true;
			continueUI.SetActive(false);
		}

		void Fail(){

		}

		public void ADLINK()
       {
            // Opens a fixed app-store deep link.
            Application.OpenURL("amzn://apps/android?p=com.welrira.helixjump.balljumping.freegames");
        }

	}
}
