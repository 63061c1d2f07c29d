/*
 * Drives the Ball scene through Player's Play and Run helpers. It checks the results against the
 * engine log, the objects GameObject.Find can still reach, PlayerPrefs and the ballJump singleton.
 * Expected log lines are matched whole: a two-decimal time, a kind such as text, sound, ad or
 * scene, then the printed text. Each expected time therefore ties a game event to one frame of the
 * clock. Some tests call Play twice and then read the log of the second call.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

/// <summary>
/// Ball: taps at 1 and 3 hop through the coin and the tag reset; the ring brings back a floor
/// that the ball left at 8.18 (4.23 with no hop).
/// </summary>
public class BallTests
{
	[Fact]
	public void StartShowsTheBestScoreColoursSkinAndMutes ()
	{
		// Prefs Ball=2 and Spiral=3 are checked against ballColors[1] and spiralColors[2], one
		// below the stored number, and music=1 is checked as all three sounds muted.
		Play ("Ball", "0.1", "highscore=4", "Ball=2", "Spiral=3", "music=1");
		var ball = ballJump.Instance;
		Assert.True (Said ("0.02 text Best = Best : 4"));
		Assert.True (Said ("0.02 ad banner hidden"));
		Assert.Equal ((Color) ball.ballColors[1], ball.ballmat.color);
		Assert.Equal ((Color) ball.spiralColors[2], ball.helixMat.color);
		Assert.Contains (ball.camBg.backgroundColor, ball.ballColors.Select (c => (Color) c));
		Assert.True (ball.jumpSound.mute && ball.coinSound.mute && ball.explosionSound.mute);
		Assert.NotNull (Shown ("Skin"));
	}

	[Fact]
	public void TapOnTheGroundJumpsAndScoresTwoSecondsLater ()
	{
		// The tap at 1 gives one jump sound, and the point appears at 3.00, two seconds after it.
		Play ("Ball", "3.1", "1", "1.2");
		Assert.Equal (1, Count ("sound Jump sound"));
		Assert.True (Said ("3.00 text Score = 1"));
	}

	[Fact]
	public void PointOfAHopIsDroppedWhenTheRunEndsFirst ()
	{
		Play ("Ball", "1.5", "1");
		// Ending the run at 1.5 falls before the 3.00 point of the tap at 1, so running on to 3.5
		// must print no score text at all.
		ballJump.Instance.GameOver ();
		Run (2);
		Assert.Equal (0, Count ("text Score ="));
	}

	[Fact]
	public void FloorsLeftBecomeObstaclesUntilTheTagResetIsPassed ()
	{
		Play ("Ball", "0.5");
		Assert.True (ballJump.Instance.IsGrounded);
		Assert.Equal ("Obstacle", Shown ("Floor 0").tag);
		// At 0.5 the grounded ball's floor is tagged Obstacle; after a tap at 1 and half a second
		// more, floors 0 to 7 all carry the Floor tag again.
		Play ("Ball", "1.5", "1");
		Assert.All (Enumerable.Range (0, 8), i => Assert.Equal ("Floor", Shown ("Floor " + i).tag));
	}

	[Fact]
	public void CoinGivesAGemAndComesBackFiveSecondsLater ()
	{
		// The coin is taken at 1.13 for one gem and a sound; Find sees only active objects, so the
		// coin is missing until five seconds later.
		Play ("Ball", "1.2", "1");
		Assert.True (Said ("1.13 text Gems = 1"));
		Assert.True (Said ("1.13 sound Coin sound"));
		Assert.Null (Shown ("Coin"));
		Run (5);
		Assert.NotNull (Shown ("Coin"));
	}

	[Fact]
	public void ObstacleEndsTheRunAndShowsTheFailScreenASecondLater ()
	{
		// Taps at 1 and 3 score 2, beating the stored best of 1, and the coin gem lifts totalcoins
		// from 3 to 4; death at 8.18 logs the fail texts, the banner follows at 9.18, and the ball
		// is left kinematic and unrendered.
		Play ("Ball", "9.2", "1", "3", "highscore=1", "totalcoins=3");
		Assert.True (Said ("8.18 text Fail score = Score : 2"));
		Assert.True (Said ("8.18 text Fail best = Best : 2"));
		Assert.True (Said ("8.18 sound Explosion sound"));
		Assert.True (Said ("9.18 ad banner shown"));
		Assert.NotNull (Shown ("Fail"));
		Assert.Equal (2, PlayerPrefs.GetInt ("highscore"));
		Assert.Equal (4, PlayerPrefs.GetInt ("totalcoins"));
		Assert.True (ballJump.Instance.GetComponent<Rigidbody> ().isKinematic);
		Assert.False (ballJump.Instance.GetComponent<MeshRenderer> ().enabled);
	}

	[Fact]
	public void EveryThirdFailShowsAnInterstitialAcrossReloads ()
	{
		// With no taps a run dies at 4.23 and its banner shows a second later, so runs started at
		// 0, 6 and 12 give three banners before 17.3, and those three fails yield exactly one
		// interstitial.
		Play ("Ball", "17.3", "Restart@6", "Restart@12");
		Assert.Equal (3, Count ("ad banner shown"));
		Assert.Equal (1, Count ("ad interstitial shown"));
	}

	[Fact]
	public void RestartReloadsAndHomeLeavesBothHidingTheBanner ()
	{
		// Both buttons, pressed at 1, must hide the banner in the same frame as the scene load
		// they log.
		Play ("Ball", "1", "Restart@1");
		Assert.True (Said ("1.00 ad banner hidden"));
		Assert.True (Said ("1.00 scene Ball"));
		Play ("Ball", "1", "HOME@1");
		Assert.True (Said ("1.00 ad banner hidden"));
		Assert.True (Said ("1.00 scene menu"));
	}

	[Fact]
	public void ReviveShowsTheBallWithItsPhysics ()
	{
		// Reviving at 9.25, after the 9.18 fail screen, hides Continue but leaves Fail found, and
		// restores the renderer, the collider and a non-kinematic body.
		Play ("Ball", "9.25", "1", "3", "Revive@9.25");
		var ball = ballJump.Instance;
		Assert.Null (Shown ("Continue"));
		Assert.NotNull (Shown ("Fail"));
		Assert.True (ball.GetComponent<MeshRenderer> ().enabled && ball.GetComponent<SphereCollider> ().enabled);
		Assert.False (ball.GetComponent<Rigidbody> ().isKinematic);
		// Revived where it died, it dies again: a second fail screen, and its gems banked once.
		Play ("Ball", "10.5", "1", "3", "Revive@9.25", "totalcoins=3");
		// Dying again at 9.27 puts its banner at 10.27, one second later as in the first death.
		Assert.True (Said ("10.27 ad banner shown"));
		Assert.Equal (4, PlayerPrefs.GetInt ("totalcoins"));
	}

	[Fact]
	public void LinksOpenTheirAddresses ()
	{
		// Distinct merges repeated url lines, so the two buttons must log two different lines.
		Play ("Ball", "2", "AD1@2", "AD2@2");
		Assert.Equal (2, Engine.Log.Where (l => l.Contains (" url ")).Distinct ().Count ());
	}

	[Fact]
	public void HelixTurnsEightyDegreesASecond ()
	{
		Play ("Ball", "1");
		// After 1 s at 80 degrees a second the helix has turned 80 degrees; a unit quaternion's w
		// is the cosine of half the angle, cos 40° ≈ 0.766, checked to three places.
		Assert.Equal (MathF.Cos (40 * MathF.PI / 180), Shown ("Helix").transform.rotation.w, 3);
	}
}
