/*
 * Provides the Player helpers that both test files import with using static, and drives the Main
 * scene with them. Play hands its words to Game.Play. Run steps Engine.Frame sixty times per
 * simulated second. Said, Count and Shown read the shared Engine.Log and find scene objects by
 * name. That log, PlayerPrefs and the Instance singletons are static and shared, so the assembly
 * attribute turns off parallel runs to keep one test's frames and prefs out of another's.
 */
using System;
using System.Linq;
using TalroDor.Spiral;
using UnityEngine;
using Xunit;
using static Player;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Plays a level through the example, as a player would, and reads what it printed.</summary>
public static class Player
{
	/// <summary>
	/// The words are passed on unchanged; as the tests use them, a scene name and a time in seconds
	/// come first, followed by tap times, key=value prefs and Button@time presses.
	/// </summary>
	public static void Play (params string[] words) => Game.Play (words);

	public static void Run (float seconds)
	{
		// Rounding turns seconds into whole frames at 60 a second, which matches the 60 target
		// frame rate checked below: Run(1.25f) steps 75 frames, Run(0.3f) 18 and Run(6.1f) 366,
		// while zero or negative seconds step none.
		for (int i = 0; i < Math.Round (seconds * 60); i++)
			Engine.Frame ();
	}

	/// <summary>
	/// Only a whole trimmed line matches, so a time off by 0.01 fails.
	/// </summary>
	public static bool Said (string line) => Engine.Log.Any (l => l.Trim () == line);

	/// <summary>
	/// Counts every line containing the part anywhere, so a short part such as Explosion sound
	/// matches lines of any time and kind.
	/// </summary>
	public static int Count (string part) => Engine.Log.Count (l => l.Contains (part));

	/// <summary>
	/// GameObject.Find returns null for objects that are gone or inactive, which is how the tests
	/// check that something is hidden.
	/// </summary>
	public static GameObject Shown (string name) => GameObject.Find (name);
}

/// <summary>
/// Main: the first three spirals have no hazards; then a spike arrives at 15.0 and a hole at 17.0.
/// </summary>
public class MainTests
{
	[Fact]
	public void StartGrowsTheCharacterThenWalksTheFirstSpiral ()
	{
		// At 0.75 the character is still growing, its scale between 0.01 and 0.5; by 2.0 it
		// reaches 1 and stands 0.38 above and 0.1568625 behind the first spiral's child 6.
		Play ("Main", "0.75", "Spiral=2");
		Assert.InRange (Shown ("Character").transform.localScale.x, 0.01f, 0.5f);
		Run (1.25f);
		var character = Character.Instance;
		var floor = character.Spirals[0].GetChild (6).position;
		Assert.Equal (60, Application.targetFrameRate);
		Assert.Equal (1, character.transform.localScale.x, 3);
		Assert.Equal (floor.y + 0.38f, character.transform.position.y, 3);
		Assert.Equal (floor.z - 0.1568625f, character.transform.position.z, 3);
		Assert.Contains (Camera.main.backgroundColor, character.ballColors.Select (c => (Color) c));
		Assert.Equal ((Color) character.spiralColors[1], character.spiralmat.color);
		Assert.NotNull (Shown ("Skin"));
		Assert.InRange (Camera.main.transform.position.y, floor.y + 1.38f, 2.9f);
	}

	[Fact]
	public void SpentSpiralsAreReplacedBelowWithAHoleAndASpike ()
	{
		// By 13.1 spiral 3 sits 3 × 3.8494 ≈ 11.548 below the start, with one floor whose renderer
		// is off and one whose first child is active; six spirals remain and Spiral_0 and the
		// scenery are gone.
		Play ("Main", "13.1");
		var spiral = Shown ("Spiral_3").transform;
		Assert.Equal (-3 * 3.8494f, spiral.position.y, 3);
		Assert.Single (spiral.Cast<Transform> (), f => !f.GetComponent<MeshRenderer> ().enabled);
		Assert.Single (spiral.Cast<Transform> (), f => f.GetChild (0).gameObject.activeSelf);
		Assert.Equal (6, Character.Instance.Spirals.Count);
		Assert.Null (Shown ("Spiral_0"));
		Assert.Null (Shown ("Scenery"));
	}

	[Fact]
	public void TapHopsOverTheSpikeAndATapInTheAirDoesNothing ()
	{
		// Taps at 14.8 and 14.9 give one jump sound, so the tap in the air is ignored; the hop
		// clears the 15.0 spike, and after 18 more frames the ball is back at height 0 with no
		// explosion.
		Play ("Main", "15", "14.8", "14.9");
		Assert.Equal (1, Count ("sound Jump sound"));
		Assert.True (Shown ("Ball").transform.localPosition.y > 0.5f);
		Run (0.3f);
		Assert.Equal (0, Shown ("Ball").transform.localPosition.y, 3);
		Assert.Equal (0, Count ("Explosion sound"));
	}

	[Fact]
	public void ScoreTriggerAddsAPointAndGoes ()
	{
		// The point and its sound arrive at 3.30, and two objects named Score trigger remain in
		// Engine.Objects.
		Play ("Main", "3.4");
		Assert.True (Said ("3.30 text Score = 1"));
		Assert.True (Said ("3.30 sound Score sound"));
		Assert.Equal (2, Engine.Objects.Count (o => o.name == "Score trigger"));
	}

	[Fact]
	public void HoleDropsTheBallOntoTheFloorBelowBeforeItExplodes ()
	{
		// The 14.8 tap clears the spike, and the ball passes the 17.0 hole and explodes once at
		// 17.82.
		Play ("Main", "18", "14.8");
		Assert.Equal (1, Count ("Explosion sound"));
		Assert.True (Said ("17.82 sound Explosion sound"));
	}

	[Fact]
	public void SpikeExplodesTheBallAtOnce ()
	{
		// With no tap, the spike ends the run at 14.83.
		Play ("Main", "15");
		Assert.True (Said ("14.83 sound Explosion sound"));
	}

	[Fact]
	public void GameOverShakesFlashesStoresAndOffersRestart ()
	{
		// Just after the 14.83 death the flash shows and the camera is turned; a second later the
		// flash is gone, Restart shows, the camera is level again and the last score of 3 is
		// stored.
		Play ("Main", "14.85");
		Assert.NotNull (Shown ("Flash"));
		Assert.Null (Shown ("Restart"));
		Assert.Null (Shown ("Skin"));
		Assert.NotEqual (1, Camera.main.transform.rotation.w);
		Run (1);
		Assert.Null (Shown ("Flash"));
		Assert.NotNull (Shown ("Restart"));
		Assert.Equal (1, Camera.main.transform.rotation.w, 4);
		Assert.Equal (3, PlayerPrefs.GetInt (Consts.PLAYERPREF_LAST_SCORE));
		Assert.True (Said ("15.33 warning To show ads, please have a look at Very Simple Ad on the Asset Store, or go to this link: http://u3d.as/oWD"));
	}

	[Theory]
	[InlineData (2, 2, 3, 3, 0)]
	[InlineData (5, 3, 5, 0, 1)]
	public void GameOverKeepsTheBestScoreAndWrapsTheLeaderboardCount (int best, int count, int bestAfter, int countAfter, int hints)
	{
		// The run dies with a score of 3: row one beats a best of 2 and raises a count of 2 to 3
		// with no hint, while row two keeps the best of 5 and wraps a count of 3 to 0, logging the
		// hint once.
		Play ("Main", "16", "BESTSCORE=" + best, "VERY_SIMPLE_LEADERBOARD_COUNT=" + count);
		Assert.Equal (bestAfter, PlayerPrefs.GetInt (Consts.PLAYERPREFS_HIGHSCORE));
		Assert.Equal (countAfter, PlayerPrefs.GetInt ("VERY_SIMPLE_LEADERBOARD_COUNT"));
		Assert.Equal (hints, Count ("log Get very simple Leaderboard"));
	}

	[Fact]
	public void ContinueOfferCountsDownThenEndsTheRunAsThatDeath ()
	{
		// With rewarded given, the offer starts at 3 when the hole is reached at 17.00 and falls
		// to 0 by 18.50, half a second a step; then the popup closes and the ball explodes at
		// 19.80.
		Play ("Main", "20", "14.8", "rewarded");
		Assert.True (Said ("17.00 text CountDown = 3"));
		Assert.True (Said ("18.50 text CountDown = 0"));
		Assert.Null (Shown ("ContinuePopup"));
		Assert.True (Said ("19.80 sound Explosion sound"));
	}

	[Fact]
	public void ContinueOfferYesEndsItAtOnceAndHomeLeaves ()
	{
		// OnYes at 17.5 logs one warning and stops the count before it reaches 1, and the
		// explosion follows at 18.30; HOME at the same moment loads the menu in that frame.
		Play ("Main", "18.4", "14.8", "rewarded", "OnYes@17.5");
		Assert.Equal (1, Count ("warning You can't use the continue popup"));
		Assert.Equal (0, Count ("CountDown = 1"));
		Assert.True (Said ("18.30 sound Explosion sound"));
		Play ("Main", "17.5", "14.8", "rewarded", "HOME@17.5");
		Assert.True (Said ("17.50 scene menu"));
	}

	[Fact]
	public void WatchVideoRevivesTheBallInvincibleForAWhile ()
	{
		// The video completes at 17.5 and the ball is left scaled away from 1; running on to 24.1
		// reaches a score of 5 at 19.82 and a second offer at 24.02, and neither count reaches 1.
		Play ("Main", "18", "14.8", "rewarded", "WatchVideo@17.5");
		Assert.True (Said ("17.50 ad rewarded video completed"));
		Assert.Null (Shown ("ContinuePopup"));
		Assert.NotEqual (1, Shown ("Ball").transform.localScale.x);
		Run (6.1f);
		Assert.True (Said ("19.82 text Score = 5"));
		Assert.Equal (0, Count ("CountDown = 1"));
		Assert.Equal (2, Count ("CountDown = 3"));
		Assert.True (Said ("24.02 text CountDown = 3"));
	}

	[Fact]
	public void RestartGameReloadsMainAndKeepsThePrefs ()
	{
		// The reload at 16 comes after the 14.83 death, whose score of 3 stays as the best; the
		// new run scores at 19.30, which is 3.30 after the load.
		Play ("Main", "19.4", "RestartGame@16");
		Assert.True (Said ("16.00 scene Main"));
		Assert.True (Said ("19.30 text Score = 1"));
		Assert.Equal (3, PlayerPrefs.GetInt (Consts.PLAYERPREFS_HIGHSCORE));
	}

	[Fact]
	public void GemsShowAndAreBankedAtGameOver ()
	{
		Play ("Main", "1", "totalcoins=3");
		// The two gems show at once, and the 14.83 game over banks them, so totalcoins goes from 3
		// to 5.
		GameManager.instance.AddGems (2);
		Assert.True (Said ("1.00 text Gems = 2"));
		Run (14);
		Assert.Equal (5, PlayerPrefs.GetInt ("totalcoins"));
	}

	[Fact]
	public void LinksOpenTheirAddresses ()
	{
		// Both buttons are pressed at 3, and each must log its own distinct url line.
		Play ("Main", "3", "ADLINK@3", "OnClicked@3");
		Assert.Equal (2, Engine.Log.Where (l => l.Contains (" url ")).Distinct ().Count ());
	}
}
