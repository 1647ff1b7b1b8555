/*
 * Drives one adventurer through a loop: it walks out on a quest, returns with a success or failure
 * icon, and waits at the object tagged gameManager for a new quest or a rest. FixedUpdate picks
 * one behaviour per physics step from four flags in priority order: resting, retrieving, failing,
 * completing. When none is set, it runs the outbound quest leg. GameManager hands out quest IDs,
 * costs and rest orders while the two bodies touch. This script reports back through
 * QuestAchieved, QuestFailed and LostAdventurer, and it changes Gold directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdventurerScript : MonoBehaviour {

	public GameObject  gameManager, onQuest, questFail, questDone, exclamation;
	public Slider healthSlider;
	public GameObject healthFill;
	/// <summary>
	/// Health runs from 0 to 10: resting caps it at 10, and HealthChecker destroys the adventurer
	/// at 0 or below.
	/// </summary>
	public float health;
	/// <summary>
	/// Only the first set flag in FixedUpdate's order acts; with all four false the adventurer is
	/// out on its quest.
	/// </summary>
	public bool retrievingQuest, completingQuest,failingQuest,isResting;
	public float questTimer, speed;
	/// <summary>
	/// A quest succeeds when _questID lies in queMin..queMax inclusive; _questCost is subtracted
	/// from Gold when the adventurer reports back.
	/// </summary>
	public int _questCost ,_questID, queMin, queMax;
	private float restTimer;
	public bool _hasAnimation;


	// Use this for initialization
	void Start () 
	{
		questDone.SetActive(false);
		onQuest.SetActive(false);
		questFail.SetActive(false);

		// The int overload of Random.Range excludes its maximum, so the first outbound leg lasts 5
		// to 29 seconds.
		questTimer = UnityEngine.Random.Range(5, 30);
		isResting = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		HealthChecker();
	}

	void FixedUpdate()
	{
		AnimationChecker();

		if(isResting == true)
		{
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;

			// Every 0.5 s of accumulated time heals 1 point and grants 1 Gold, so an adventurer at
			// health 4 needs six ticks, about 3 s, to reach 10.
			restTimer += Time.deltaTime;


			// This is checked before healing, so resting ends on the step after health reaches 10;
			// the other flags were left untouched and take over again then.
			if(health >= 10)
			{
				health = 10;
				isResting = false;
			}
			
			if(restTimer >= 0.5f && health < 10)
			{
				health ++;
				exclamation.GetComponent<AudioSource>().Play();
				gameManager.GetComponent<GameManager>().Gold ++;
				restTimer = 0;
			}
		}

		else if(retrievingQuest == true)
		{

			// Walks right with no icon until RecieveQuest1 or RecieveQuest2 clears
			// retrievingQuest.
			questDone.SetActive(false);
			onQuest.SetActive(false);
			questFail.SetActive(false);
			transform.localScale = new Vector3(1,1,1);
			GetComponent<Rigidbody2D>().velocity = (transform.right * speed);
		}

		else if(failingQuest == true)
		{

			questDone.SetActive(false);
			onQuest.SetActive(false);
			questFail.SetActive(true);
			transform.localScale = new Vector3(1,1,1);
			GetComponent<Rigidbody2D>().velocity = (transform.right * speed);
		}
		
		else if(completingQuest == true)
		{
			questDone.SetActive(true);
			onQuest.SetActive(false);
			questFail.SetActive(false);
			
			transform.localScale = new Vector3(1,1,1);
			GetComponent<Rigidbody2D>().velocity = (transform.right * speed);
		}

		else
		{		

			// Outbound leg: faces and walks left while questTimer counts down.
			questDone.SetActive(false);
			onQuest.SetActive(true);
			questFail.SetActive(false);

			transform.localScale = new Vector3(-1,1,1);
			GetComponent<Rigidbody2D>().velocity = (-transform.right * speed);
			
			// As a trigger the collider raises no collision callbacks, so
			// GameManager.OnCollisionStay2D cannot reach this adventurer while it is away;
			// resolving the quest makes it solid again.
			GetComponent<BoxCollider2D>().isTrigger = true;
			
			questTimer -= Time.deltaTime;

			// The four tag blocks below do the same thing, and only these tags resolve a quest.
			// Success costs exactly 1 health, because int Range(1,2) returns 1. Failure costs 2 or
			// 3 health and zeroes _questCost. questTimer is reset to 5..9 for the next leg.
			if(questTimer <= 0)
			{				

				if(gameObject.tag == "Warrior")
				{
					if(_questID >= queMin && _questID <= queMax)
					{
						completingQuest = true;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(1, 2);
					}
					else
					{
						failingQuest = true;
						_questCost = 0;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(2, 4);
					}
				}
				if(gameObject.tag == "Rogue")
				{
					if(_questID >= queMin && _questID <= queMax)
					{
						completingQuest = true;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(1, 2);
					}
					else
					{
						failingQuest = true;
						_questCost = 0;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(2, 4);
					}
				}
				if(gameObject.tag == "Mage")
				{
					if(_questID >= queMin && _questID <= queMax)
					{
						completingQuest = true;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(1, 2);
					}
					else
					{
						failingQuest = true;
						_questCost = 0;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(2, 4);
					}
				}
				if(gameObject.tag == "Bard")
				{
					if(_questID >= queMin && _questID <= queMax)
					{
						completingQuest = true;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(1, 2);
					}
					else
					{
						failingQuest = true;
						_questCost = 0;
						GetComponent<BoxCollider2D>().isTrigger = false;
						questTimer = UnityEngine.Random.Range(5, 10);
						health -= UnityEngine.Random.Range(2, 4);
					}
				}
			}
		}
	}

	void AnimationChecker()
	{
		// Stance is true only above 0.65 speed; resting sets velocity to zero, so it turns false.
		if(GetComponent<Rigidbody2D>().velocity.magnitude > .65f)
		{
			GetComponent<Animator>().SetBool ("Stance", true);
		}
		else
		{
			GetComponent<Animator>().SetBool ("Stance", false);
		}
	}
	
	void HealthChecker()
	{
		// Runs from Update so the bar follows the body, 0.65 units above it.
		healthSlider.GetComponent<Slider>().value = (health);
		healthSlider.transform.position = transform.position + new Vector3 (0,.65f,0);
		
		// Bands: above 7 green, 4 to 7 yellow, 3 and below red.
		if(health > 7)
		{
			healthFill.GetComponent<Image>().color = Color.green;
		}
		if(health <= 7 && health >= 4)
		{
			healthFill.GetComponent<Image>().color = Color.yellow;
		}
		
		if(health <= 3)
		{
			healthFill.GetComponent<Image>().color = Color.red;
		}

		// GameManager counts the loss before the object goes; at zero adventurers its Update loads
		// the GameOver scene.
		if(health <= 0)
		{
			gameManager.GetComponent<GameManager>().LostAdventurer();
			Destroy(gameObject);
		}
	}
	void OnCollisionEnter2D (Collision2D col)
	{
		// Only a returning adventurer carrying a result is settled; each branch clears its flag
		// and sets retrievingQuest, so a result is counted once.
		if(col.collider.tag == "gameManager")
		{
			if(completingQuest ==  true)
			{
				questDone.SetActive(false);
				gameManager.GetComponent<GameManager>().QuestAchieved();
				// On success Gold drops by the stored _questCost.
				col.gameObject.GetComponent<GameManager>().Gold -= _questCost;
				completingQuest = false;
				retrievingQuest = true;
			}
			
			if(failingQuest == true)
			{

				questFail.SetActive(false);
				gameManager.GetComponent<GameManager>().QuestFailed();
				// On failure _questCost was zeroed when the quest resolved, so Gold is unchanged
				// here.
				col.gameObject.GetComponent<GameManager>().Gold -= _questCost;
				failingQuest = false;
				retrievingQuest = true;
			}
		}
	}

	public void PlayFootStep()
	{
		GetComponent<AudioSource>().Play();
	}
	
	public void StartResting()
	{
		isResting = true;
	}

	/// <summary>
	/// Clearing retrievingQuest sends FixedUpdate into the outbound branch on its next step, unless
	/// the adventurer is resting.
	/// </summary>
	public void RecieveQuest1(int quest1Id)
	{
		_questID = quest1Id;
		retrievingQuest = false;
	}
	public void RecieveQuest2(int quest2Id)
	{
		_questID = quest2Id;
		retrievingQuest = false;
	}

	/// <summary>
	/// Only stores the cost; it is charged in OnCollisionEnter2D after a successful quest.
	/// </summary>
	public void RecieveQuest1Cost(int quest1Cost)
	{
		_questCost = quest1Cost;
	}
	public void RecieveQuest2Cost(int quest2Cost)
	{
		_questCost = quest2Cost;
	}
}
