/*
 * Controls a physics ball that jumps by impulse on a tap when grounded. Each jump adds a point two
 * seconds later unless the game has ended. Touching an Obstacle ends the game, touching a Floor
 * grounds the ball, and leaving any collider retags it Obstacle, while changeTag turns listed
 * obstacles back into Floor. GameOver explodes and freezes the ball, saves scores and coins, and
 * schedules FAIL to show the fail screen and ads. Revive undoes the freeze.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ballJump : MonoBehaviour {

	public static ballJump Instance = null;

	private Rigidbody rb;
	public float jumpHeight;
	public GameObject explosionPrefab;
	public GameObject continueUI,failUI;
	public bool gameOver;
	public int score;
	public int gems;
	/// <summary>
	/// The part of gems already added to the saved total during this run.
	/// </summary>
	int bankedGems;
	public Text scoretxt,gemsTxt,bestScoreTxt;
	public Text scoretxtFailed,bestTxtFailed;
	public  Color32[] ballColors;
	public Material ballmat;
	public  Color32[] spiralColors;
	public Material spiralmat;
	public AudioSource  jumpSound, coinSound, explosionSound;
	public bool IsGrounded;
	public GameObject[] balls;
	public Material helixMat;
	bool call;
	public Camera camBg;
	void Start () {
		if(Instance == null)
        {
            Instance = this;
        }
		//// Random BG Color
		int i = UnityEngine.Random.Range(0, ballColors.Length);
		camBg.backgroundColor = ballColors[i];


		rb = GetComponent<Rigidbody> ();
		bestScoreTxt.text = "Best : "+ PlayerPrefs.GetInt("highscore",0);
		// The stored Ball and Spiral choices are 1-based and must lie between 1 and the array
		// length. The default 1 selects element 0.
		ballmat.color = ballColors [PlayerPrefs.GetInt("Ball",1)-1]; // BALL COLOR

		helixMat.color = spiralColors [PlayerPrefs.GetInt("Spiral",1)-1]; // spiral COLOR

		// A music setting of 1 mutes all three sound sources.
		if (PlayerPrefs.GetInt ("music", 0) == 1) { 
			jumpSound.mute = true;
			coinSound.mute = true;
			explosionSound.mute = true;
		}
		balls [PlayerPrefs.GetInt ("activeShip", 0)].SetActive (true);

		AdsManager.Instance.HideBanner ();
	}
	
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			// Taps are ignored unless the ball is resting on a Floor.
			if (this.IsGrounded) {
				Jump ();
			}
		}
	}

	void Jump()
	{
		if (gameOver == false) {
			rb.AddForce (0, jumpHeight, 0, ForceMode.Impulse);
			jumpSound.Play ();
			// The point for this jump is added two seconds later, and only if the game hasn't
			// ended by then.
			Invoke ("AddScore",2);
		}
	}

	void OnCollisionEnter(Collision collisionInfo)
	{
		if (collisionInfo.gameObject.CompareTag ("Obstacle")) {
			// Disabling the collider at once stops further contacts with the same obstacle.
			GetComponent<SphereCollider> ().enabled = false;
			GameOver ();
		} 
		else if (collisionInfo.gameObject.CompareTag ("Floor")) {
			IsGrounded = true;
		}

	}
	void OnCollisionExit(Collision collisionInfo)
	{
		IsGrounded = false;
		// Any collider the ball leaves becomes an Obstacle, so landing on the same surface again
		// ends the game unless changeTag has reset it.
		collisionInfo.gameObject.tag="Obstacle";
	}

	[SerializeField]
	private float shakeDuration = 0.5f;

	[SerializeField]
	private float shakeStrength = 2f;

	[SerializeField]
	private int shakeVibration = 10;

	[SerializeField]
	private float shakeRandomness = 45f;

	public void GameOver()
	{
		gameOver = true;
		Instantiate (explosionPrefab, transform.position, transform.rotation);
		// Hides the renderer of the scene object named ball, which is found by name.
		GameObject.Find ("ball").GetComponent<MeshRenderer> ().enabled = false;
		GetComponent<SphereCollider> ().enabled = false;
		GetComponent<Rigidbody> ().isKinematic = true;
		// call stops FAIL from being scheduled twice for one death; Revive clears it.
		if(call == false)
        {
		Invoke("FAIL",1);
		call = true;
		}

		Camera.main.DOShakeRotation(shakeDuration, shakeStrength, shakeVibration, shakeRandomness);

		// The best score is only raised and never lowered.
		if (score > PlayerPrefs.GetInt ("highscore", 0)) {
			PlayerPrefs.SetInt ("highscore", score);
		}
		bestTxtFailed.text = "Best : "+PlayerPrefs.GetInt ("highscore", 0);
		scoretxtFailed.text = "Score : " + score;
		explosionSound.Play ();
		// Run gems not banked by an earlier death of this run are added to the persisted coin total.
		PlayerPrefs.SetInt ("totalcoins", PlayerPrefs.GetInt ("totalcoins", 0) + gems - bankedGems);
		bankedGems = gems;
	}

	bool isShow;
	/// <summary>
	/// Because it is static, the count is shared by instances and carries over scene reloads. The
	/// third FAIL shows the interstitial and resets the count.
	/// </summary>
	static int adCount = 0;
	void FAIL()
	{ 
		failUI.SetActive (true);
		adCount++;
		if (adCount == 3) {
			AdsManager.Instance.ShowAdmobAd ();
			adCount = 0;
		}
		AdsManager.Instance.ShowBanner ();
	}

	public void Restart()
	{
		AdsManager.Instance.HideBanner ();
		// Hides the banner, then reloads the current level, which resets this object's fields.
		Application.LoadLevel (Application.loadedLevel);
	}

	public void HOME()
	{
		AdsManager.Instance.HideBanner ();
		Application.LoadLevel ("menu");
	}

	public void AddScore()
	{
		if (gameOver == false) {
			score = score + 1;
			scoretxt.text = "" + score;
		}
	}

	public void AddGems(int i)
	{
		gems = gems + i;
		gemsTxt.text = "" + gems;
		coinSound.Play ();
	}

	public void Revive()
	{
		gameOver = false;
		// Clearing call lets the next death schedule FAIL again.
		call = false;
		GetComponent<MeshRenderer> ().enabled = true;
		GetComponent<SphereCollider> ().enabled = true;
		GetComponent<Rigidbody> ().isKinematic = false;
		continueUI.SetActive (false);
	}

	public void AD1()
	{
		// Opens fixed app-store deep links.
		Application.OpenURL ("amzn://apps/android?p=com.welrira.helixjump.balljumping.freegames");
	}

	public void AD2()
	{
		Application.OpenURL ("amzn://apps/android?p=com.welrira.colorgame.painthit.freegames");
	}
}
