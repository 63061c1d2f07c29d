/*
 * Moves the character down a chain of spirals, one floor at a time, using DOTween. GameManager's
 * OnStartGame triggers InitCharacter, which grows the character in and then starts travel.
 * StartNewTravel tweens to each floor in turn and calls itself again when each tween completes.
 * When a spiral's floors run out, it raises OnEndSpiral so a listener can append the next spiral,
 * then rebuilds the floor list from it. Spirals and floors share the currentSpiral and
 * currentSpiralFloor indices, so the order of these calls matters.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace TalroDor.Spiral
{
	public class Character : MonoBehaviour
	{
        public static Character Instance = null;

		public List<Transform> Spirals = new List<Transform>();

		private List<Transform> spiralFloors = new List<Transform>();

		private int currentSpiral = 0;
		private int currentSpiralFloor = 0;

		[SerializeField]
		private Vector3 endScale;

		public Tween moveTween;

		[SerializeField]
		private float travelDuration = 0.5f;

		public Vector3 nextJumpPos;

		[SerializeField]
		private float OFFSET_Y = 0.38f;

		[SerializeField]
		private float OFFSET_Z = 0.1568625f;

		[SerializeField]
		private float initialScaleDuration = 1f;

		public delegate void EndSpiral();
		public event EndSpiral OnEndSpiral;

		[SerializeField]
		private GameObject scenery;

		public Color32[] ballColors;
		public Material ballmat;
		public  Color32[] spiralColors;
		public Material spiralmat;
public Camera camBg;

		void Awake ()
		{
			if(Instance == null)
            {
                Instance = this;
            }
			// Removing before adding keeps a single subscription on this manager, and
			// GameManager.instance must already be set.
			GameManager.instance.OnStartGame -= InitCharacter;
			GameManager.instance.OnStartGame += InitCharacter;

			//// Random BG Color
			int i = UnityEngine.Random.Range(0, ballColors.Length);
		camBg.backgroundColor = ballColors[i];
			// The stored choice is 1-based, so the default 1 selects spiralColors[0].
			spiralmat.color = spiralColors [PlayerPrefs.GetInt("Spiral",1)-1];
		}

		void InitCharacter ()
		{
			// The zero-duration tween snaps the scale to zero, so the grow-in starts from nothing.
			transform.DOScale (Vector3.zero, 0);

			transform.DOScale (endScale, initialScaleDuration)
					 .SetEase (Ease.InBack)
					 .OnComplete (() => {

                // Travel begins only after the grow-in completes.
                DefineSpiral ();
                StartNewTravel();

            });
		}

		void DefineSpiral ()
		{
			spiralFloors.Clear();

			foreach (Transform child in Spirals[currentSpiral])
			{
				// Matching by containment picks up both Floor and FloorVisible children.
				if (child.tag.Contains("Floor"))
				{
					spiralFloors.Add(child);
				}
			}

			// Floors are walked from the last child backward, so the index starts at the end and
			// counts down.
			currentSpiralFloor = spiralFloors.Count - 1;

            currentSpiral++;

            // This keeps only the last few spirals alive. For example, when currentSpiral reaches
            // 5, Spirals[1] is destroyed.
            if (currentSpiral > 3 && Spirals[currentSpiral - 4] != null)
            {
                Destroy(Spirals[currentSpiral - 4].gameObject);
            }

            if (currentSpiral > 3 && scenery != null)
            {
                Destroy(scenery);
            }
        }

		void StartNewTravel ()
		{
			if (currentSpiralFloor < 0)
			{
				// Listeners run before DefineSpiral reads Spirals[currentSpiral], which lets
				// GameManager.OnEndSpiral append the spiral that is about to be used.
				if (OnEndSpiral != null)
				{
					OnEndSpiral();
				}

                DefineSpiral();
				currentSpiralFloor = spiralFloors.Count - 1;
			}

            Vector3 nextSpiralPosition = spiralFloors[currentSpiralFloor].position;
            // The offsets set the character slightly above the floor and nudged back in z.
            nextSpiralPosition.y += OFFSET_Y;
            nextSpiralPosition.z -= OFFSET_Z;

            // Each completed tween calls this method again, chaining moves floor by floor. It uses
            // fixed-step updates and a linear ease. GameManager pauses and resumes moveTween on
            // failure and revive.
            moveTween = transform.DOMove(nextSpiralPosition, travelDuration)
				 .OnComplete(StartNewTravel)
				 .SetUpdate(UpdateType.Fixed)
				 .SetEase(Ease.Linear);
			
			// The index drops after scheduling, so the next call targets the following floor.
			currentSpiralFloor--;
		}
	}
}
