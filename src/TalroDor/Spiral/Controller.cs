/*
 * Controls the ball on the spiral with a swappable per-frame action that runs each time
 * GameManager raises OnDoAction. Normal mode reads taps to jump and checks for holes. A hole or
 * obstacle calls GameManager.OnFail and goes idle while the continue decision is made. GameManager
 * then calls ResumeController, which grants temporary invincibility, or DeathAnimation. Death mode
 * makes the ball fall until near the ground and then explode. Explosion mode kills the tweens and
 * starts EndGameOver.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;

namespace TalroDor.Spiral
{
	public class Controller : MonoBehaviour
	{
        public static Controller Instance = null;

		/// <summary>
		/// This is the current per-frame behaviour: the SetMode methods replace it and OnDoAction
		/// runs whichever one is set.
		/// </summary>
		private Action DoAction;

		[SerializeField]
		private GameObject explosionPrefab;

		[SerializeField]
		private float jumpHeight = 1.0f;

		[SerializeField]
		private float jumpDuration = 0.5f;

        [SerializeField]
        private float fallingSpeed = 5.0f;

        [SerializeField]
        private float invincibleTime = 3.0f;

        /// <summary>
        /// Seconds after death starts during which the ground check is skipped, so the fall begins
        /// before an explosion can be triggered.
        /// </summary>
        private float safeFrame = 0.2f;

		private float deathFrame = 0.0f;


		private bool isInAir = false;
		private bool isInvincible = false;

        [HideInInspector]
        public bool isDead = false;

		private Action _onGameOver;

        void Start()
		{
            if(Instance == null)
            {
                Instance = this;
            }
			// Per-frame work comes from GameManager's event and not from an Update on this
			// component.
			GameManager.instance.OnDoAction += OnDoAction;
			SetModeNormal();
		}

		public void DeathAnimation(bool killedByObstacle)
		{
			// An obstacle hit explodes in place, while a hole makes the ball fall first.
			if (killedByObstacle)
			{
				SetModeExplosion();
			}
			else
			{
				SetModeDeath();
			}
		}

		public void ResumeController()
		{
			// Invincibility is set before normal mode returns, so CheckFloor and obstacle triggers
			// are ignored until RemoveInvincibility clears it.
			isInvincible = true;
			StartCoroutine(RemoveInvincibility());

			SetModeNormal();
		}

		void SetModeNormal()
		{
			DoAction = DoActionNormal;
		}

		void SetModeDeath()
		{
            isDead = true;
			// Killing the parent's tweens stops the Character's travel, and killing this
			// transform's tweens stops any jump in progress.
			transform.parent.DOKill();
            transform.DOKill();

			DoAction = DoActionDeath;

			// The start time is recorded for the safeFrame check in DoActionDeath.
			deathFrame = Time.time;
		}

		void SetModeIdle()
		{
			DoAction = DoActionIdle;
		}

		void SetModeExplosion()
		{
			transform.parent.DOKill();
			transform.DOKill();

			// The explosion is parented to the ball, and the mesh is hidden so only the effect
			// shows.
			Instantiate(explosionPrefab, transform.position, Quaternion.identity, transform);
			GetComponent<MeshRenderer>().enabled = false;
			SoundManager.instance.explosionSource.Play();
			GameManager.instance.EndGameOver();

			DoAction = DoActionExplosion;
		}

		void OnDoAction ()
		{
			if (DoAction != null)
			{
				DoAction();
			}
		}

		void DoActionIdle ()
		{
            if (isDead)
            {
                SetModeDeath();
                isDead = false;
            }
		}

		void DoActionNormal ()
		{
			GetInput();

			if (!isInAir && !isInvincible)
			{
				CheckFloor();
			}
		}

		void DoActionDeath ()
		{	
			Vector3 pos = transform.position;
			// The target is always one unit below, so each frame moves about fallingSpeed ×
			// deltaTime units. For example, 5 × 1/60 ≈ 0.083.
			pos.y -= 1 ;

			transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * fallingSpeed);

			if (Time.time < deathFrame + safeFrame) 
			{
				return;
			}
			RaycastHit hit;
			if (Physics.Raycast(transform.position, -Vector3.up, out hit))
			{
		        // The ball explodes once the ground beneath it is under 0.2 units away.
		        if (hit.distance < 0.2f)
		        {
					SetModeExplosion();
		        }
			}
		}

		void DoActionExplosion()
		{

		}

		void CheckFloor()
		{
			RaycastHit hit;

			if (Physics.Raycast(transform.position, -Vector3.up, out hit))
			{
				// A hole is a FloorVisible floor with its renderer disabled, which
				// GameManager.OnEndSpiral sets up. Passing false makes the death animation fall
				// rather than explode.
				if (hit.distance < 0.3f && hit.collider.CompareTag(Consts.TAG_FLOORVISIBLE))
				{
					if (hit.collider.transform.GetComponent<MeshRenderer>().enabled == false)
					{
						GameManager.instance.OnFail(false);
						// The ball stays idle until GameManager resolves the continue decision.
						SetModeIdle();
					}
				}
			}
		}

		private IEnumerator RemoveInvincibility()
		{
			// The scale shake lasts the whole invincible period as a visual cue.
			transform.DOShakeScale(invincibleTime, 0.2f, 10, 0f);
			yield return new WaitForSeconds(invincibleTime);

			isInvincible = false;

		}
		void GetInput()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Jump();
			}
		}

		void Jump()
		{
			// isInAir stays true from takeoff until the down tween completes, so taps mid-jump are
			// ignored and CheckFloor is skipped.
			if (!isInAir)
			{
				SoundManager.instance.onJumpSource.Play();
				isInAir = true;

				// The ball rises for half the duration with an ease-out and falls for half with an
				// ease-in. Using local Y means the jump rides on the parent's travel.
				transform.DOLocalMoveY(jumpHeight, jumpDuration / 2)
						 .SetEase(Ease.OutQuad)
						 .OnComplete(() =>
						 {
							 transform.DOLocalMoveY(0, jumpDuration / 2)
									  .SetEase(Ease.InQuad)
									  .OnComplete(() =>
									  {
										  isInAir = false;
									  });
						 });
			}
		}

		void OnTriggerEnter(Collider other)
		{
			if (other.CompareTag(Consts.TAG_SCORETRIGGER))
			{
				GameManager.instance.OnSucceed();
				// Destroying the trigger makes each score zone count once.
				Destroy(other.gameObject);
			}
			else if (other.CompareTag(Consts.TAG_OBSTACLE))
			{
				// While invincible, the ball passes through obstacles.
				if (!isInvincible)
				{
					GameManager.instance.OnFail(true);
					SetModeIdle();
				}
			}
		}

		void OnCol()
		{
			GetComponent<SphereCollider>().enabled = true;
		}
	}
}
