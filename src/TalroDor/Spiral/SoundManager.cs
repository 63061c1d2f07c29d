using UnityEngine;

namespace TalroDor.Spiral
{
	/// <summary>
	/// Holds the sounds that Controller and GameManager play.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		public static SoundManager instance;

		public AudioSource explosionSource;
		public AudioSource onJumpSource;
		public AudioSource onScoreSource;

		void Awake ()
		{
			instance = this;
		}
	}
}
