/*
 * On player entry, each listed object is retagged Floor, so ballJump treats it as ground again.
 */
using UnityEngine;

public class changeTag : MonoBehaviour {

	public GameObject[] Obstacles;

	void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag ("Player")) {

			
			foreach (GameObject o in Obstacles) {

				o.tag = "Floor";
			}
		}
	}
}
