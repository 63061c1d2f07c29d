/*
 * Holds enable and disable callbacks whose bodies are empty.
 */
using UnityEngine;

public class HideAds : MonoBehaviour {

	void OnEnable()
	{
		
	}
	void OnDisable()
	{
		
	}
	
	
	
	
}
