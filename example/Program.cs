// The host's part, which Unity does for the game: builds the levels as the editor would, runs the
// frames, fires the walk clip's footstep event, and turns typed clicks into the button calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Seconds each adventurer has walked with Stance on since its last footstep; Build clears it,
	/// because a newly built level has new adventurer objects and the old keys would never be
	/// looked up again.
	/// </summary>
	static readonly Dictionary<AdventurerScript, float> walked = new Dictionary<AdventurerScript, float>();
	/// <summary>
	/// The names Click accepts, each matching a button object that Build makes; the usage line
	/// lists them.
	/// </summary>
	static readonly string[] buttons = { "gold", "quest1", "quest2", "rest", "options", "return", "leaderboard", "achievements" };

	public static void Main()
	{
		Engine.builder = Build;
		Engine.Load("Scene1");
		Step();
		Console.WriteLine(Show());
		// Reads commands until input ends, when ReadLine gives null.
		for(string line; (line = Console.ReadLine()) != null; )
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
				Wait(seconds);
			else if(line == "key")
				Key();
			else if(buttons.Contains(line))
				Click(line);
			else
			{
				Console.WriteLine("usage: " + string.Join(" | ", buttons) + " | key | wait N");
				// An unknown command prints only the usage and skips the state line.
				continue;
			}
			Console.WriteLine(Show());
		}
	}

	static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
	{
		var o = new GameObject(name) { tag = tag };
		// A null parent leaves the object at the root.
		o.transform.parent = parent?.transform;
		return o;
	}

	static GameObject MakeButton(string name, GameObject canvas, Action onClick)
	{
		var o = Make(name, canvas);
		o.AddComponent<Button>().onClick = onClick;
		return o;
	}

	// Builds the level of that name, as the editor saved it.
	public static void Build(string level)
	{
		walked.Clear();
		var guild = Make("Guild", null, "gameManager");
		guild.AddComponent<BoxCollider2D>();
		guild.AddComponent<AudioSource>();
		var gm = guild.AddComponent<GameManager>();
		gm.exclamation = Make("exclamation", guild);
		gm.exclamation.AddComponent<AudioSource>();
		gm.PlayerCanvas = Make("PlayerCanvas");
		gm.amountofGold = Make("amountofGold", gm.PlayerCanvas);
		gm.amountofGold.AddComponent<Text>();
		gm.questsAchieved = Make("questsAchieved", gm.PlayerCanvas);
		gm.questsAchieved.AddComponent<Text>();
		// The GameOver level builds just the guild and its two text fields, which is all Show
		// reads there, and returns before any button or adventurer exists.
		if(level == "GameOver")
		{
			gm.isGameOver = true;
			gm.Gold = gm.adventurersAdventuring = 1;
			return;
		}

		gm.Gold = 20;
		gm.adventurersAdventuring = 4;
		gm.quest1Cost = 3;
		gm.quest2Cost = 6;
		gm.GOCanvas = Make("GOCanvas");
		gm.OptionsCanvas = Make("OptionsCanvas");
		// Hidden from the start, so Click ignores its three buttons until the options button shows
		// it.
		gm.OptionsCanvas.SetActive(false);
		gm.cursorPosition = Make("cursorPosition");
		gm.cursorPosition.AddComponent<ParticleSystem>();
		gm.cursorPosition.AddComponent<AudioSource>();
		MakeButton("gold", gm.PlayerCanvas, gm.GetGold);
		gm.Quest1Button = MakeButton("quest1", gm.PlayerCanvas, gm.SendOnQuest1);
		gm.Quest2Button = MakeButton("quest2", gm.PlayerCanvas, gm.SendOnQuest2);
		foreach(var button in new[] { gm.Quest1Button, gm.Quest2Button })
		{
			button.AddComponent<AudioSource>();
			// Each quest button gets a child label with its own Text, which the tests reach
			// through GetComponentInChildren on the button.
			Make("label", button).AddComponent<Text>();
		}
		MakeButton("rest", gm.PlayerCanvas, gm.RestAdventurer);
		MakeButton("options", gm.PlayerCanvas, gm.GoToOptions);
		MakeButton("leaderboard", gm.OptionsCanvas, gm.LeaderBoardUI);
		MakeButton("achievements", gm.OptionsCanvas, gm.AchievmentsUI);
		MakeButton("return", gm.OptionsCanvas, gm.ReturnToGame);

		string[] tags = { "Warrior", "Rogue", "Mage", "Bard" };
		// Quest id range per class, by index: Warrior 1–8, Rogue 5–12, Mage 10–17, Bard 14–19, so
		// neighbouring ranges overlap.
		int[] queMin = { 1, 5, 10, 14 }, queMax = { 8, 12, 17, 19 };
		for(int i = 0; i < 4; i++)
		{
			var o = Make(tags[i], null, tags[i]);
			// Warrior at -2, Rogue -3.5, Mage -5, Bard -6.5: 1.5 apart, more than the default box
			// width of 1, so no two boxes start overlapping, and all sit left of the guild's box
			// at the origin.
			o.transform.position = new Vector3(-2 - 1.5f * i, 0, 0);
			o.AddComponent<Rigidbody2D>();
			o.AddComponent<BoxCollider2D>();
			o.AddComponent<Animator>();
			o.AddComponent<AudioSource>();
			var a = o.AddComponent<AdventurerScript>();
			a.gameManager = guild;
			a.exclamation = gm.exclamation;
			a.onQuest = Make("onQuest", o);
			a.questDone = Make("questDone", o);
			a.questFail = Make("questFail", o);
			// Each health bar is a child of GOCanvas, so it hides whenever that canvas does.
			var slider = Make("healthSlider", gm.GOCanvas);
			a.healthSlider = slider.AddComponent<Slider>();
			a.healthFill = Make("fill", slider);
			a.healthFill.AddComponent<Image>();
			a.health = 10;
			a.speed = 1;
			a.queMin = queMin[i];
			a.queMax = queMax[i];
		}
	}

	public static IEnumerable<AdventurerScript> Adventurers() =>
		Engine.objects.Select(o => o.GetComponent<AdventurerScript>()).Where(a => a != null);

	public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

	// One frame; the walk clip's event calls PlayFootStep every 0.5 s while Stance is on.
	// A level loaded at its end gets its first frame at once, so that it shows.
	public static void Step()
	{
		string level = Engine.level;
		Engine.Frame();
		if(Engine.level != level)
			Engine.Frame();
		foreach(var a in Adventurers().ToList())
		{
			// Each frame with Stance on adds deltaTime (0.02), so about 25 frames reach 0.5 s and
			// fire a footstep, after which the count starts again; a frame with Stance off resets
			// it, losing any partial half second.
			walked[a] = a.GetComponent<Animator>().GetBool("Stance") ? walked.GetValueOrDefault(a) + Time.deltaTime : 0;
			if(walked[a] >= 0.5f)
			{
				a.PlayFootStep();
				walked[a] = 0;
			}
		}
	}

	public static void Wait(float seconds)
	{
		// Rounds to whole frames: 1 s gives 50 steps, 0.1 s gives 5, and anything under 0.01 s
		// gives none.
		for(int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
			Step();
	}

	public static void Key()
	{
		// Engine.Frame clears the flag at its end, so the key counts for this one frame only.
		Input.anyKeyDown = true;
		Step();
	}

	// As in Unity, a button that is not interactable or not shown ignores the click.
	public static void Click(string name)
	{
		// An unknown name or an object without a Button skips the click, yet a frame still runs.
		if(Find(name)?.GetComponent<Button>() is Button button && button.interactable && button.gameObject.activeInHierarchy)
			button.onClick();
		Step();
	}

	/// <summary>
	/// Needs an object of that name holding a Text; otherwise this throws.
	/// </summary>
	static string Text(string name) => Find(name).GetComponent<Text>().text;

	// What the player sees.
	public static string Show()
	{
		if(Engine.level == "GameOver")
			return "GameOver | quests " + Text("questsAchieved") + " | any key restarts";
		var gm = Find("Guild").GetComponent<GameManager>();
		var line = Engine.level + " | " + Text("amountofGold") + " | quests " + Text("questsAchieved")
			+ (gm.Quest1Button.GetComponent<Button>().interactable ? " | quest buttons open" : " | quest buttons locked")
			+ (gm.exclamation.activeSelf ? " | !" : "") + (gm.OptionsCanvas.activeSelf ? " | options" : "");
		foreach(var a in Adventurers())
		{
			var fill = a.healthFill.GetComponent<Image>().color;
			// When several icons are on, onQuest wins over questDone, which wins over questFail.
			string icon = a.onQuest.activeSelf ? "quest" : a.questDone.activeSelf ? "done" : a.questFail.activeSelf ? "fail" : "-";
			// Any fill colour other than exact green or yellow is printed as red.
			line += " | " + a.tag + " " + a.health + " " + (fill == Color.green ? "green" : fill == Color.yellow ? "yellow" : "red")
				+ " " + icon + (a.isResting ? " resting" : "") + " x=" + a.transform.position.x.ToString("0.0");
		}
		return line;
	}
}
