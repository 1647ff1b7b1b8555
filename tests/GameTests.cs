/*
 * Plays Scene1 through the example's host in xUnit tests and checks what the player would see
 * after clicks, keys and waits. Each test's constructor resets the static high score and
 * leaderboard, loads the level and runs one frame, then keeps the level's GameManager. Helpers set
 * an adventurer's quest id, cost and timer directly, then advance time with Program.Wait or
 * Program.Step at 0.02 s per frame. Results are read back from the stub components' recorded
 * counters, texts and colours, and console output is captured by swapping Console.Out.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The frame loop and PlayerPrefs are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds Scene1 with the example's own builder and plays it through the real scripts.
public class GameTests
{
	readonly GameManager gm;

	/// <summary>
	/// xUnit makes a new instance per test, but PlayerPrefs and the leaderboard are static, so the
	/// high score and reported scores are zeroed before the level loads; the single Step runs Awake
	/// and Start.
	/// </summary>
	public GameTests()
	{
		PlayerPrefs.SetInt("questhighScore", 0);
		PlayGamesPlatform.Instance.scores.Clear();
		Engine.builder = Program.Build;
		Engine.Load("Scene1");
		Program.Step();
		gm = Program.Find("Guild").GetComponent<GameManager>();
	}

	static AdventurerScript Adventurer(string tag) => Program.Adventurers().First(a => a.tag == tag);

	// Ends the adventurer's quest now, with a cost of 5, and lets it walk back to the guild.
	static AdventurerScript Arrive(string tag, bool success = true)
	{
		var a = Adventurer(tag);
		// queMax + 1 lies just outside the range that QuestSucceedsOnlyWithinTheAdventurersRange
		// shows to succeed, so it forces a failure, while queMin forces a success.
		a._questID = success ? a.queMin : a.queMax + 1;
		a._questCost = 5;
		a.questTimer = 0;
		// Five seconds is 250 frames at 0.02 s.
		Program.Wait(5);
		return a;
	}

	static bool Open(GameObject button) => button.GetComponent<Button>().interactable;

	static string Text(GameObject o) => o.GetComponent<Text>().text;

	/// <summary>
	/// Swaps Console.Out for a StringWriter while act runs, then puts the previous writer back and
	/// returns what was written.
	/// </summary>
	static string Printed(Action act)
	{
		var console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		act();
		Console.SetOut(console);
		return output.ToString();
	}

	[Fact]
	public void StartRollsTwoQuestsAndSendsEachAdventurerOut()
	{
		Program.Wait(1);
		Assert.Same(PlayGamesPlatform.Instance, Social.Active);
		Assert.InRange(gm.quest1Id, 1, 19);
		Assert.InRange(gm.quest2Id, 1, 19);
		Assert.NotEqual(gm.quest1Id, gm.quest2Id);
		foreach(var a in Program.Adventurers())
		{
			Assert.InRange(a.questTimer, 3.9f, 28);
			Assert.True(a.onQuest.activeSelf && !a.questDone.activeSelf && !a.questFail.activeSelf);
			// Heading out, each box is a trigger, so Engine's physics lets it pass through other
			// boxes, and it moves left at its speed.
			Assert.True(a.GetComponent<BoxCollider2D>().isTrigger);
			Assert.Equal(-a.speed, a.GetComponent<Rigidbody2D>().velocity.x);
		}
		Assert.Equal("20G", Text(gm.amountofGold));
		// The quest text is the completed count, then the high score in parentheses; compare 0/(4)
		// in the game-over test.
		Assert.Equal("0/(0)", Text(gm.questsAchieved));
	}

	[Fact]
	public void GoldClickEarnsOneAndEmitsOneParticle()
	{
		Program.Click("gold");
		Assert.Equal(21, gm.Gold);
		Assert.Equal(1, gm.cursorPosition.GetComponent<ParticleSystem>().emitted);
	}

	[Fact]
	public void QuestOrderWaitsForTheNextAdventurerThenLocksTheButtons()
	{
		int id = gm.quest1Id;
		Program.Click("quest1");
		Assert.Equal(1, gm.Quest1Button.GetComponent<AudioSource>().plays);
		var a = Arrive("Warrior");
		Assert.Equal(id, a._questID);
		Assert.Equal(gm.quest1Cost, a._questCost);
		// Once the Warrior takes the order, neither quest button accepts clicks and both labels
		// are fully transparent.
		Assert.False(a.retrievingQuest || Open(gm.Quest1Button) || Open(gm.Quest2Button));
		Assert.Equal(0, gm.Quest1Button.GetComponentInChildren<Text>().color.a);
		Assert.Equal(0, gm.Quest2Button.GetComponentInChildren<Text>().color.a);
		Assert.NotEqual(gm.quest1Id, gm.quest2Id);

		Program.Click("quest2");
		// Program.Click drops the click on a locked button, so no order is set and no sound plays.
		Assert.False(gm.sendQuest2);
		Assert.Equal(0, gm.Quest2Button.GetComponent<AudioSource>().plays);
	}

	[Fact]
	public void MageSentOnQuest2LeavesTheButtonsLocked()
	{
		Arrive("Mage");
		Program.Click("quest2");
		Assert.False(gm.isCol || gm.exclamation.activeSelf || Open(gm.Quest1Button) || Open(gm.Quest2Button));
	}

	[Theory]
	[InlineData("Warrior")]
	[InlineData("Rogue")]
	[InlineData("Mage")]
	[InlineData("Bard")]
	public void QuestSucceedsOnlyWithinTheAdventurersRange(string tag)
	{
		var a = Adventurer(tag);
		// Both bounds, then one below the minimum and one above the maximum.
		foreach(int id in new[] { a.queMin, a.queMax, a.queMin - 1, a.queMax + 1 })
		{
			bool success = id >= a.queMin && id <= a.queMax;
			// Each round resets the flags, health and cost, and zeroes the timer so the next two
			// frames settle the quest.
			a.completingQuest = a.failingQuest = false;
			a.health = 10;
			a._questCost = 5;
			a._questID = id;
			a.questTimer = 0;
			Program.Step();
			Program.Step();
			Assert.Equal(success, a.completingQuest);
			Assert.Equal(!success, a.failingQuest);
			// A success costs 1 health and keeps the cost of 5; a failure costs 2 or 3 health and
			// clears the cost.
			Assert.InRange(a.health, success ? 9 : 7, success ? 9 : 8);
			Assert.Equal(success ? 5 : 0, a._questCost);
			Assert.False(a.GetComponent<BoxCollider2D>().isTrigger);
			Assert.True(success ? a.questDone.activeSelf : a.questFail.activeSelf);
			Assert.Equal(a.speed, a.GetComponent<Rigidbody2D>().velocity.x);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ArrivalSettlesTheQuestThenWaitsAtTheGuild(bool success)
	{
		var a = Arrive("Warrior", success);
		// A completed quest leaves 15, the starting 20 less the cost of 5 that Arrive sets; a
		// failed one leaves 20.
		Assert.Equal(success ? 15 : 20, gm.Gold);
		Assert.Equal(success ? 1 : 0, gm.questsCompleted);
		Assert.Equal(success ? 0 : 1, gm.questsFailed);
		Assert.Equal(success ? 1 : 0, gm.GetComponent<AudioSource>().plays);
		Assert.Equal(success ? 0 : 1, gm.cursorPosition.GetComponent<AudioSource>().plays);
		// The guild's box sits at x = 0 and both boxes are 1 wide, so physics refuses any step
		// that would bring the adventurer inside -1, leaving it stopped within one 0.02 step of
		// that edge.
		Assert.InRange(a.transform.position.x, -1.05f, -1);
		Assert.True(a.retrievingQuest && gm.exclamation.activeSelf && Open(gm.Quest1Button) && Open(gm.Quest2Button));
	}

	[Fact]
	public void RestWaitsForAnAdventurerAtFiveOrLessThenHealsForGold()
	{
		var a = Arrive("Warrior");
		// At 6 health the rest order is not taken; dropping to 5 lets the next frames start it,
		// with the adventurer stopped.
		a.health = 6;
		Program.Click("rest");
		Assert.False(a.isResting);
		a.health = 5;
		Program.Step();
		Program.Step();
		Assert.True(a.isResting);
		Assert.Equal(Vector2.zero, a.GetComponent<Rigidbody2D>().velocity);
		Program.Wait(3);
		Assert.False(a.isResting);
		Assert.Equal(10, a.health);
		Assert.Equal(20, gm.Gold);
		Assert.Equal(5, gm.exclamation.GetComponent<AudioSource>().plays);
	}

	[Fact]
	public void HighScoreIsSavedAndReportedOnlyWhenBeaten()
	{
		PlayerPrefs.SetInt("questhighScore", 2);
		// Equal to the saved best of 2, so nothing is reported; 3 beats it, and is then both saved
		// and reported.
		gm.questsCompleted = 2;
		Program.Step();
		Assert.Empty(PlayGamesPlatform.Instance.scores);
		gm.questsCompleted = 3;
		Program.Step();
		Assert.Equal(3, PlayerPrefs.GetInt("questhighScore"));
		Assert.Equal(3, PlayGamesPlatform.Instance.scores["YOUR_LEADERBOARD_ID"]);
		Assert.Equal("3/(3)", Text(gm.questsAchieved));
	}

	[Fact]
	public void OptionsScreenSwapsTheCanvasesAndHiddenButtonsIgnoreClicks()
	{
		Program.Click("options");
		Assert.False(gm.PlayerCanvas.activeSelf || gm.GOCanvas.activeSelf);
		Assert.True(gm.OptionsCanvas.activeSelf);
		// With PlayerCanvas hidden, its gold button is not active in the hierarchy, so the click
		// is ignored and Gold stays 20.
		Program.Click("gold");
		Assert.Equal(20, gm.Gold);
		Program.Click("return");
		Assert.True(gm.PlayerCanvas.activeSelf && gm.GOCanvas.activeSelf);
		Assert.False(gm.OptionsCanvas.activeSelf);
	}

	[Fact]
	public void LeaderboardShowsTheReportedScore()
	{
		gm.questsCompleted = 1;
		Program.Click("options");
		// The stub leaderboard prints each board's best score, which Printed captures.
		Assert.Contains("YOUR_LEADERBOARD_ID: 1", Printed(() => Program.Click("leaderboard")));
	}

	[Fact]
	public void AchievementsOpensTheStudioPage()
	{
		Program.Click("options");
		// The stub's Application.OpenURL prints the address, so the captured output holds it.
		Assert.Contains("http://twitter.com/ExampleStudio", Printed(() => Program.Click("achievements")));
	}

	[Fact]
	public void HealthBarFollowsTheAdventurerInItsColour()
	{
		var a = Adventurer("Warrior");
		// Thresholds: 8 shows green, 7 down to 4 yellow, 3 red; the slider's value tracks health.
		foreach(var (health, colour) in new[] { (8, Color.green), (7, Color.yellow), (4, Color.yellow), (3, Color.red) })
		{
			a.health = health;
			Program.Step();
			Assert.Equal(colour, a.healthFill.GetComponent<Image>().color);
			Assert.Equal(health, a.healthSlider.value);
		}
		// The health bar sits 0.65 above the adventurer.
		Assert.Equal(a.transform.position + new Vector3(0, .65f, 0), a.healthSlider.transform.position);
	}

	[Fact]
	public void AdventurerAtZeroHealthIsLost()
	{
		var a = Adventurer("Warrior");
		a.health = 0;
		// Zero health logs a loss in that frame, the count drops from 4 to 3, and the object has
		// left Engine.objects by the frame's end.
		Assert.Contains("adventurerlost", Printed(Program.Step));
		Assert.Equal(3, gm.adventurersAdventuring);
		Assert.DoesNotContain(a, Program.Adventurers());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void GameEndsWithNoGoldOrNoAdventurersThenAnyKeyRestarts(bool noGold)
	{
		PlayerPrefs.SetInt("questhighScore", 4);
		if(noGold)
			gm.Gold = 0;
		else
			gm.adventurersAdventuring = 0;
		// Within one second either empty condition loads GameOver; the key then reloads Scene1,
		// whose quest text shows the saved best of 4 with no completions.
		Program.Wait(1);
		Assert.Equal("GameOver", Engine.level);
		Program.Key();
		Assert.Equal("Scene1", Engine.level);
		Assert.Equal("0/(4)", Text(Program.Find("questsAchieved")));
	}

	[Fact]
	public void WalkAnimationAndFootstepsFollowTheSpeed()
	{
		var a = Adventurer("Warrior");
		var animator = a.GetComponent<Animator>();
		// 1.2 s is 60 frames; with Stance on, footsteps fire about every 25 frames, so twice. At
		// speed 0.6 Stance turns off within 5 frames and no third footstep comes.
		Program.Wait(1.2f);
		Assert.True(animator.GetBool("Stance"));
		Assert.Equal(2, a.GetComponent<AudioSource>().plays);
		a.speed = 0.6f;
		Program.Wait(0.1f);
		Assert.False(animator.GetBool("Stance"));
		Assert.Equal(2, a.GetComponent<AudioSource>().plays);
	}
}
