/*
 * Runs the economy and the quest desk: it holds Gold, the two offered quests and the counters, and
 * ends the run when Gold or the adventurer count reaches zero. UI buttons only raise flags
 * (sendQuest1, sendQuest2, sendRest). Those flags are spent in OnCollisionStay2D on whichever
 * tagged adventurer is touching this object, which then receives a quest ID and cost. Adventurers
 * call back QuestAchieved, QuestFailed and LostAdventurer and change Gold directly. The best
 * completed-quest count is kept in PlayerPrefs and reported to a Google Play Games leaderboard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GameManager : MonoBehaviour {

	public GameObject PlayerCanvas, GOCanvas, OptionsCanvas;
	public GameObject Quest1Button;
	public GameObject Quest2Button;
	public GameObject cursorPosition;
	public GameObject exclamation;

	/// <summary>
	/// Decremented by LostAdventurer; reaching 0 or below ends the run in Update.
	/// </summary>
	public int adventurersAdventuring;
	private string mostquestsBoard = "YOUR_LEADERBOARD_ID";

	public GameObject amountofGold;
	public GameObject questsAchieved; 

	/// <summary>
	/// Gold is also changed by AdventurerScript, through resting and settling quests.
	/// </summary>
	public int Gold, questsCompleted, questsFailed;
	public int quest1Id, quest2Id, quest1Cost, quest2Cost;
	/// <summary>
	/// isCol is set while any body touches this object; the send flags stay raised until a tagged
	/// adventurer is in contact.
	/// </summary>
	public bool isCol, sendQuest1, sendQuest2, sendRest;
	public bool isGameOver;


	void Awake () 
	{
		// Must run before Start calls Social.localUser.Authenticate so the Social API routes to
		// Play Games.
		PlayGamesPlatform.Activate();
	}

	void Start () 
	{

		// The sign-in result is not used.
		Social.localUser.Authenticate((bool success) =>
		{

		});

		// Int Random.Range excludes 20, so IDs are 1 to 19.
		quest1Id = UnityEngine.Random.Range(1, 20);
		quest2Id = UnityEngine.Random.Range(1, 20);
	}
	
	void Update () 
	{	

		GooglePlayFunctions();
		ExclamationAnimation();

		// Rerolls once per frame until the two offered IDs differ: if both are 7, quest2Id keeps
		// being redrawn on later frames until it is not 7.
		if(quest1Id == quest2Id)
		{
			quest2Id = UnityEngine.Random.Range(1,20);
		}

		// Running out of Gold or losing every adventurer both end the run.
		if(Gold <= 0 || adventurersAdventuring <= 0)
		{
			Application.LoadLevel("GameOver");
		}

		if(isGameOver == true && Input.anyKeyDown == true)
		{
			Application.LoadLevel("Scene1");
		}



		// Shows completed quests beside the stored best, e.g. 3/(12).
		questsAchieved.GetComponent<Text>().text = questsCompleted + "/(" + PlayerPrefs.GetInt("questhighScore") + ")";
		amountofGold.GetComponent<Text>().text = Gold + "G";
		GooglePlayFunctions();

		// The buttons are re-enabled only here, while something touches this object; handing out a
		// quest disables both and makes their text transparent.
		if(isCol == true)
		{
			Quest1Button.GetComponent<Button>().interactable = true;
			Quest2Button.GetComponent<Button>().interactable = true;
			Quest1Button.GetComponentInChildren<Text>().color = new Color(0,0,0,1);
			Quest2Button.GetComponentInChildren<Text>().color = new Color(0,0,0,1);
		}
	}

	void ExclamationAnimation()
	{
		if(isCol == true)
		{
			exclamation.SetActive(true);
		}
		else
		{
			exclamation.SetActive(false);
		}
	}

	void OnCollisionStay2D(Collision2D col)
	{
		// Any touching body, tagged or not, lights the exclamation mark and enables the buttons in
		// Update.
		isCol = true;

		if(col.collider.tag == "Warrior")
		{
			if(sendQuest1 == true)
			{	
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest1Cost);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1(quest1Id);	
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest1 = false;
				// After isCol is cleared, the adventurer turns into a trigger on its next outbound
				// step, which ends these callbacks for it.
				isCol = false;
				// A fresh ID replaces the one handed out; if it matches quest2Id, Update rerolls
				// quest2Id.
				quest1Id = UnityEngine.Random.Range(1, 20);
			}

			if(sendQuest2 == true)
			{
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest2Cost);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest2(quest2Id);	
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest2 = false;
				isCol = false;
				quest2Id = UnityEngine.Random.Range(1, 20);
			}

			// A rest order is honoured only for an adventurer at health 5 or less; otherwise
			// sendRest stays raised for the next one that qualifies.
			if(sendRest == true && col.gameObject.GetComponent<AdventurerScript>().health <= 5)
			{
				col.gameObject.GetComponent<AdventurerScript>().StartResting();
				sendRest = false;
			}
		}

		// Same handling as the Warrior block; ID and cost are passed in the other order, which is
		// harmless because they set separate fields.
		if(col.collider.tag == "Mage")
		{
			if(sendQuest1 == true)
			{
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1(quest1Id);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest1Cost);
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest1 = false;
				isCol = false;
				quest1Id = UnityEngine.Random.Range(1, 20);

			}
			
			if(sendQuest2 == true)
			{
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest2(quest2Id);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest2Cost);
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest2 = false;
				isCol = false;
				quest2Id = UnityEngine.Random.Range(1, 20);
			}

			if(sendRest == true && col.gameObject.GetComponent<AdventurerScript>().health <= 5)
			{
				col.gameObject.GetComponent<AdventurerScript>().StartResting();
				sendRest = false;
			}
		}

		if(col.collider.tag == "Rogue")
		{
			if(sendQuest1 == true)
			{
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1(quest1Id);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest1Cost);
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest1 = false;
				isCol = false;
				quest1Id = UnityEngine.Random.Range(1, 20);
			}
			
			if(sendQuest2 == true)
			{
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest2(quest2Id);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest2Cost);
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest2 = false;
				isCol = false;
				quest2Id = UnityEngine.Random.Range(1, 20);
			}

			if(sendRest == true && col.gameObject.GetComponent<AdventurerScript>().health <= 5)
			{
				col.gameObject.GetComponent<AdventurerScript>().StartResting();
				sendRest = false;
			}
		}
		if(col.collider.tag == "Bard")
		{
			if(sendQuest1 == true)
			{
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1(quest1Id);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest1Cost);
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest1 = false;
				isCol = false;
				quest1Id = UnityEngine.Random.Range(1, 20);
			}
			
			if(sendQuest2 == true)
			{
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest2(quest2Id);
				col.gameObject.GetComponent<AdventurerScript>().RecieveQuest1Cost(quest2Cost);
				Quest1Button.GetComponent<Button>().interactable = false;
				Quest1Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				Quest2Button.GetComponent<Button>().interactable = false;
				Quest2Button.GetComponentInChildren<Text>().color = new Color(1,1,1,0);
				sendQuest2 = false;
				isCol = false;
				quest2Id = UnityEngine.Random.Range(1, 20);
			}

			if(sendRest == true && col.gameObject.GetComponent<AdventurerScript>().health <= 5)
			{
				col.gameObject.GetComponent<AdventurerScript>().StartResting();
				sendRest = false;
			}
		}
	}
	void GooglePlayFunctions()
	{
		// PlayerPrefs.GetInt returns 0 for an unset key, so the first completed quest already
		// counts as a new best. Storing it first means each new best is reported once, and the
		// report's result is not used.
		if(questsCompleted > PlayerPrefs.GetInt("questhighScore"))
		{
			PlayerPrefs.SetInt("questhighScore", questsCompleted);
			Social.ReportScore(questsCompleted, mostquestsBoard, (bool success) => 
			{

			});
		}
	}
	public void GoToOptions()
	{
		// The Options canvas replaces both game canvases; ReturnToGame restores them.
		PlayerCanvas.SetActive(false);
		GOCanvas.SetActive(false);
		OptionsCanvas.SetActive(true);
	}
	public void LeaderBoardUI()
	{
		Social.ShowLeaderboardUI();
	}
	public void AchievmentsUI()
	{
		Application.OpenURL("http://twitter.com/ExampleStudio");
	}
	public void ReturnToGame()
	{
		PlayerCanvas.SetActive(true);
		GOCanvas.SetActive(true);
		OptionsCanvas.SetActive(false);
	}

	public void GetGold()
	{
		// Each call adds 1 Gold and emits one particle from cursorPosition's ParticleSystem.
		Gold ++;
		cursorPosition.GetComponent<ParticleSystem>().Emit(1);
	}
	public void RestAdventurer()
	{
		// Only raises the flag; OnCollisionStay2D applies it.
		sendRest = true;
	}
	public void SendOnQuest1()
	{
		// The quest is assigned later, in OnCollisionStay2D, once an adventurer touches this
		// object.
		sendQuest1 = true;
		Quest1Button.GetComponent<AudioSource>().Play();
	}

	public void SendOnQuest2()
	{
		sendQuest2 = true;
		Quest2Button.GetComponent<AudioSource>().Play();
	}

	public void QuestAchieved()
	{
		GetComponent<AudioSource>().Play();
		// The count feeds the on-screen label and the best score checked in GooglePlayFunctions.
		questsCompleted ++;
	}

	public void QuestFailed()
	{
		// The failure sound plays from cursorPosition's AudioSource, not this object's.
		cursorPosition.GetComponent<AudioSource>().Play();
		questsFailed ++;
	}


	public void LostAdventurer()
	{
		// Called just before an adventurer destroys itself at zero health.
		Debug.Log("adventurerlost");
		adventurersAdventuring --;
	}	
}
