using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalroDor.ab;
using TalroDor.Spiral;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads a scene, runs its frames, feeds taps and button clicks.
/// </summary>
public static class Game
{
	static void Main (string[] args)
	{
		// Fewer than two words gives no scene or length, so only the usage line is printed.
		if (args.Length < 2)
			Console.WriteLine ("usage: dotnet run --project example -- Main|Ball SECONDS [T | Name@T | key=N | rewarded]...");
		else
			Play (args);
	}

	/// <summary>Plays SCENE for SECONDS with the README's words; returns the lines printed.</summary>
	public static List<string> Play (params string[] words)
	{
		Engine.Register (Consts.SCENE_GAME, Scenes.MainScene);
		Engine.Register ("Ball", Scenes.BallScene);
		// Reset must come before the words are applied, because it empties PlayerPrefs and the
		// log; the key=N presets would otherwise be wiped.
		Engine.Reset ();
		AdsManager.Instance.rewardedReady = words.Contains ("rewarded");
		// A word such as best=12 sets the PlayerPrefs key best to 12; a value that is not an
		// integer makes int.Parse throw.
		foreach (var word in words.Where (w => w.Contains ('=')))
			PlayerPrefs.SetInt (word.Split ('=')[0], int.Parse (word.Split ('=')[1]));
		SceneManager.LoadScene (words[0]);
		// The last frame is the seconds times 60, rounded: a length of 1.5 runs frames 1 to 90.
		for (int frame = 1; frame <= Frame (words[1]); frame++)
		{
			// Skip(2) leaves out the scene and length, and the digit test leaves out key=N, Name@T
			// and rewarded, so the word 0.5 taps on frame 30 only.
			Engine.Frame (words.Skip (2).Any (w => char.IsDigit (w[0]) && Frame (w) == frame));
			// Clicks come after the frame has run, so a method clicked at 0.5 sees the state left
			// by frame 30's updates, physics and timers.
			foreach (var word in words.Where (w => w.Contains ('@') && Frame (w.Split ('@')[1]) == frame))
				Click (word.Split ('@')[0]);
		}
		foreach (var pref in Engine.Prefs)
			Engine.Say ("pref " + pref.Key + " = " + pref.Value);
		// Only active direct children of an object named Canvas are listed, so a part nested
		// inside the popup never appears here.
		foreach (var shown in Engine.Objects.Where (o => o.activeInHierarchy && o.transform.parent != null && o.transform.parent.gameObject.name == "Canvas"))
			Engine.Say ("shown " + shown.name);
		// This is Engine's own list, not a copy, so the Reset in the next Play empties a list
		// returned earlier.
		return Engine.Log;
	}

	/// <summary>
	/// The invariant culture keeps the decimal point a dot in any locale; 2 gives 120 and 0.5 gives
	/// 30.
	/// </summary>
	static int Frame (string seconds) => (int) Math.Round (float.Parse (seconds, CultureInfo.InvariantCulture) * 60);

	/// <summary>Calls the public method of a shown component, as a button wired to it does.</summary>
	static void Click (string method)
	{
		// Scans the active objects in creation order and takes the first component whose type has
		// a public method of that name.
		var target = Engine.Objects.Where (o => o.activeInHierarchy).SelectMany (o => o.GetComponents<MonoBehaviour> ()).FirstOrDefault (c => c.GetType ().GetMethod (method) != null);
		Engine.Say ("click " + method);
		// When nothing matches, the click is still logged but no method is called.
		target?.GetType ().GetMethod (method).Invoke (target, null);
	}
}

/// <summary>
/// Builds each scene in code, as Unity loads it: objects, components and their fields.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Three colours shared by the ball and the spirals in both scenes.
	/// </summary>
	static readonly Color32[] colours = { new Color32 (230, 80, 80, 255), new Color32 (80, 160, 230, 255), new Color32 (240, 200, 60, 255) };

	/// <summary>Main: the character walks spirals of eight floors, the ball rides it.</summary>
	public static void MainScene ()
	{
		var manager = Make ("GameManager", null).AddComponent<GameManager> ();
		var camera = Make ("Main Camera", null, 0, 3, -6, "MainCamera").AddComponent<Camera> ();
		var canvas = Make ("Canvas", null).transform;
		var spiralParent = Make ("Spirals", null).transform;
		var prefab = SpiralPrefab ();
		var spirals = new List<Transform> ();
		for (int i = 0; i < 3; i++)
		{
			// Each copy sits one turn of 3.8494 below the last, at y 0, -3.8494 and -7.6988, so
			// the floors keep an even step of 3.8494/8 across copies.
			spirals.Add (UnityEngine.Object.Instantiate (prefab, new Vector3 (0, -3.8494f * i, 0), Quaternion.identity, spiralParent).transform);
			spirals[i].gameObject.name = "Spiral_" + i;
		}

		var walker = Make ("Character", null, -0.7071f, 0.38f, -0.8639f);
		var character = walker.AddComponent<Character> ();
		character.Spirals = spirals;
		character.ballColors = colours;
		character.spiralColors = colours;
		character.ballmat = new Material ();
		character.spiralmat = new Material ();
		character.camBg = camera;
		// These fields are private, so they go through Engine.Set, which needs the exact field
		// name.
		Engine.Set (character, "endScale", new Vector3 (1, 1, 1));
		Engine.Set (character, "scenery", Make ("Scenery", null));
		// The ball is a child of the character and moves with it; being kinematic, it gets no
		// gravity from Physics.Step.
		var ball = Make ("Ball", walker.transform);
		Engine.Set (ball.AddComponent<Controller> (), "explosionPrefab", Prefab ("Explosion"));
		ball.AddComponent<Rigidbody> ().isKinematic = true;
		ball.AddComponent<SphereCollider> ().radius = 0.15f;
		ball.AddComponent<MeshRenderer> ();

		// The popup starts hidden, so Engine.Frame leaves its components unawakened until it is
		// shown.
		var popup = Hidden ("ContinuePopup", canvas).AddComponent<ContinuePopup> ();
		Engine.Set (popup, "continuePopup", Make ("Panel", popup.transform));
		Engine.Set (popup, "textCountDown", Label ("CountDown", popup.transform));
		var ui = Make ("UIManager", null).AddComponent<UIManager> ();
		Engine.Set (ui, "scoreText", Label ("Score", canvas));
		Engine.Set (ui, "continuePopup", popup);
		Engine.Set (ui, "flash", Hidden ("Flash", canvas));
		Engine.Set (ui, "restartButton", Hidden ("Restart", canvas));
		Make ("More games", canvas).AddComponent<OpenMoreGames> ();
		var sounds = Make ("SoundManager", null).AddComponent<SoundManager> ();
		sounds.explosionSource = Sound ("Explosion sound");
		sounds.onJumpSource = Sound ("Jump sound");
		sounds.onScoreSource = Sound ("Score sound");
		Engine.Set (camera.gameObject.AddComponent<CameraFollow> (), "transformToFollow", walker.transform);

		// The only skin is a hidden child of the ball.
		manager.balls = new[] { Hidden ("Skin", ball.transform) };
		// The prefab was kept out of the scene, so handing it on does not make it update or
		// collide.
		Engine.Set (manager, "spiralPrefab", prefab);
		Engine.Set (manager, "continueUI", popup.gameObject);
		Engine.Set (manager, "SpiralParent", spiralParent);
		Engine.Set (manager, "character", walker);
		Engine.Set (manager, "gemsTxt", Label ("Gems", canvas));
	}

	/// <summary>
	/// One turn down over 3.8494, the top floor last. Each floor has a hidden spike as child 0;
	/// the fifth floor from the top holds the score trigger.
	/// </summary>
	static GameObject SpiralPrefab ()
	{
		var spiral = Make ("Spiral", null);
		for (int i = 0; i < 8; i++)
		{
			// Floor i stands at angle i times 45 degrees on a unit circle (x = sin, z = -cos) and
			// rises 3.8494/8 per step: floor 0 is at y -3.368 and floor 7 at 0.
			var floor = Make ("Floor", spiral.transform, MathF.Sin (i * MathF.PI / 4), (i - 7) * 3.8494f / 8, -MathF.Cos (i * MathF.PI / 4), Consts.TAG_FLOORVISIBLE);
			Solid (floor, 0.9f, 0.2f);
			floor.AddComponent<MeshRenderer> ();
			// The spike is made first, so it is child 0 of its floor, and it starts hidden.
			Trigger (Make ("Spike", floor.transform, 0, 0.25f, -0.157f, Consts.TAG_OBSTACLE), 0.2f, 0.3f).SetActive (false);
			if (i == 3)
				Trigger (Make ("Score trigger", floor.transform, 0, 0.38f, -0.157f, Consts.TAG_SCORETRIGGER), 0.3f, 3);
		}
		// This removes the template and its children from the scene so they neither update nor
		// collide; copies made by Instantiate are new objects and do both.
		Engine.KeepOut (spiral);
		return spiral;
	}

	/// <summary>Ball: the ball rests on a ring of floors that the helix turns under it.</summary>
	public static void BallScene ()
	{
		var camera = Make ("Main Camera", null, 0, 3, -6, "MainCamera").AddComponent<Camera> ();
		var canvas = Make ("Canvas", null).transform;
		var helix = Make ("Helix", null);
		helix.AddComponent<CameraRotation> ();
		var ring = new GameObject[8];
		for (int i = 0; i < 8; i++)
		{
			// A ring of radius 1.5 at y 0, which puts floor 0 at (0, 0, -1.5), under the ball.
			ring[i] = Make ("Floor " + i, helix.transform, 1.5f * MathF.Sin (i * MathF.PI / 4), 0, -1.5f * MathF.Cos (i * MathF.PI / 4), "Floor");
			Solid (ring[i], 0.6f, 0.2f);
		}
		// Both triggers sit 1.4 above floor 0; the resting ball is 1.06 below them, more than the
		// half heights 0.25 + 0.2, so they are reached only in a jump.
		Trigger (Make ("Tag reset", null, 0, 1.4f, -1.5f), 0.4f, 0.4f).AddComponent<changeTag> ().Obstacles = ring;
		Trigger (Make ("Coin", null, 0, 1.4f, -1.5f), 0.4f, 0.4f).AddComponent<Coins> ();

		// At y 0.34 the ball already overlaps floor 0, whose limit is 0.25 + 0.1 = 0.35, so the
		// first physics step drops it about 0.003 and reports the collision, and after that it
		// rests.
		var ball = Make ("ball", null, 0, 0.34f, -1.5f, "Player");
		var jump = ball.AddComponent<ballJump> ();
		// This body is not kinematic, so gravity moves it.
		ball.AddComponent<Rigidbody> ();
		ball.AddComponent<SphereCollider> ().radius = 0.25f;
		ball.AddComponent<MeshRenderer> ();
		jump.jumpHeight = 5;
		jump.explosionPrefab = Prefab ("Explosion");
		jump.balls = new[] { Hidden ("Skin", ball.transform) };
		jump.failUI = Hidden ("Fail", canvas);
		// Continue is a child of Fail, so it shows only while Fail does.
		jump.continueUI = Make ("Continue", jump.failUI.transform);
		jump.scoretxt = Label ("Score", canvas);
		jump.gemsTxt = Label ("Gems", canvas);
		jump.bestScoreTxt = Label ("Best", canvas);
		jump.scoretxtFailed = Label ("Fail score", jump.failUI.transform);
		jump.bestTxtFailed = Label ("Fail best", jump.failUI.transform);
		jump.ballColors = colours;
		jump.spiralColors = colours;
		jump.ballmat = new Material ();
		jump.spiralmat = new Material ();
		jump.helixMat = new Material ();
		jump.camBg = camera;
		jump.jumpSound = Sound ("Jump sound");
		jump.coinSound = Sound ("Coin sound");
		jump.explosionSound = Sound ("Explosion sound");
	}

	static GameObject Make (string name, Transform parent, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
	{
		// SetParent runs before the position is set, so the coordinates are relative to the
		// parent.
		var o = new GameObject (name) { tag = tag };
		o.transform.SetParent (parent);
		o.transform.localPosition = new Vector3 (x, y, z);
		return o;
	}

	static GameObject Hidden (string name, Transform parent)
	{
		var o = Make (name, parent);
		// The object is hidden at once, so its components wait in the engine's fresh list until it
		// is shown.
		o.SetActive (false);
		return o;
	}

	static GameObject Prefab (string name)
	{
		var o = Make (name, null);
		// A bare template kept out of the scene, handed on for explosions.
		Engine.KeepOut (o);
		return o;
	}

	static void Solid (GameObject o, float width, float height)
	{
		// A solid box that is width by height by width.
		o.AddComponent<BoxCollider> ().size = new Vector3 (width, height, width);
	}

	static GameObject Trigger (GameObject o, float width, float height)
	{
		var box = o.AddComponent<BoxCollider> ();
		box.size = new Vector3 (width, height, width);
		// A box of the same shape that only reports triggers and does not block.
		box.isTrigger = true;
		return o;
	}

	static Text Label (string name, Transform parent) => Make (name, parent).AddComponent<Text> ();

	static AudioSource Sound (string name) => Make (name, null).AddComponent<AudioSource> ();
}
