/*
 * When the player touches this coin it hides, credits one gem to ballJump, and schedules On to
 * reactivate it five seconds later.
 */
using UnityEngine;

public class Coins : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag ("Player")) {
			this.gameObject.SetActive (false);
			ballJump.Instance.AddGems (1);
			Invoke ("On",5);
		}
	}

	void On()
	{
		this.gameObject.SetActive (true);
	}
}
