/*
 * Runs a memory card game: on enable it clears the table and, half a second later, deals
 * cardsInLine*2 cards in two rows, shows them face up briefly, then flips them face down. Taps
 * arrive through touchLocalController's start callback. card1 holds the first card of the current
 * pair, and cachedToHide holds a mismatched pair waiting to be flipped back. Matched cards are
 * locked with isFixedAngle. Once every card is matched, the win animation plays, the cards leave,
 * and a new deal is scheduled after winPeriod.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class FindTheSame : MonoBehaviour
{
	[SerializeField] Sprite[]				cardPrefabs;
	[SerializeField] Sprite					backSide;
	[SerializeField] Vector2				cardSpacing;
	[SerializeField] int					cardsInLine = 4;
	[SerializeField] GameObject				cardsHolder; 
	[SerializeField] Card					cardHolderPrefab; 
	[SerializeField] TouchLocalController	touchLocalController;

	[SerializeField] FindCardAnimal			findCardAnimal;

	List<Card>								cards = new List<Card>();
	List<Card>								cachedToHide = new List<Card>();

	[SerializeField] float					hideCardsDelayFactor = 0.3f;
	[SerializeField] float					winPeriod = 10;

	int fixedCount;
	int neededCount;
	bool isCompleted;
	void Start()
	{
		touchLocalController.startTouchCallback = startTouchCallback;
	}
	void OnEnable()
	{
		CancelInvoke();
		ClearTable();
		Invoke("BuildCards",0.5f);
	}
	void OnDisable()
	{
		CancelInvoke();
	}

	void HideAll()
	{
		foreach(Card card in cards)
		{
			card.HideUp();
		}
	}
	
	void BuildCards()
	{	
		// Scheduling the preview first keeps all cards face up for 2.5 s before HideAll flips
		// them.
		Invoke("HideAll",2.5f);
		isCompleted = false;
		gameObject.SetActive(true);
		ClearTable();
		
		List<int> freeCells = new List<int>();
		for(var i=0;i<cardsInLine*2;i++)
		{
			Card newCard = Instantiate(cardHolderPrefab);
			newCard.name = "card"+i;
			newCard.backSide.sprite = backSide;
			newCard.transform.SetParent(cardsHolder.transform,false);
			newCard.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
			cards.Add(newCard);
			freeCells.Add(i);
		}
	
		// Each pair takes a sprite removed from this copy, so no two pairs share a sprite, and
		// cardPrefabs needs at least cardsInLine sprites.
		List<Sprite> tmpList = new List<Sprite>(cardPrefabs);
		for(var i=0;i<cardsInLine*2;i+=2)
		{
			int rnd =UnityEngine.Random.Range(0, tmpList.Count);
			Sprite card = tmpList[rnd];
			tmpList.RemoveAt(rnd);
			// Cards i and i+1 form a pair, and each of them draws its own random cell from the
			// pool.
			cards[i].frontSide.sprite = card;
			cards[i+1].frontSide.sprite = card;
			cards[i].transform.localPosition = GetPosFromCellPool(freeCells);
			cards[i+1].transform.localPosition = GetPosFromCellPool(freeCells);
		}
		
		float delay = 0;
		foreach(Card card in cards)
		{
			// Cards appear in a sweep: the delay grows with world x and, five times as strongly,
			// with y, so lower-left cards come first.
			delay = card.transform.position.x + 2;
			delay += card.transform.position.y*5;
			delay = delay*hideCardsDelayFactor;
			card.ShowOnScene(delay);
		}
		fixedCount = 0;
		neededCount = cardsInLine*2;
	}
	Vector3 GetPosFromCellPool(List<int> freeCells)
	{
		int rnd =UnityEngine.Random.Range(0, freeCells.Count);
		int id = freeCells[rnd];
		freeCells.RemoveAt(rnd);
		// Cell id maps to column id%cardsInLine and row id/cardsInLine, centred on x: with
		// cardsInLine 4 and id 5, x = (1-2)*sx + sx/2 = -0.5*sx and y = sy.
		return new Vector3((id%cardsInLine - (float)cardsInLine/2)*cardSpacing.x+cardSpacing.x/2,(0+ id/cardsInLine)*cardSpacing.y,0);
	}

	void ClearTable()
	{
		foreach(Card card in cards)
		{
			Destroy(card.gameObject);
		}
		cards.Clear();
	}
	Card card1;

	void RunWinSequence()
	{
		findCardAnimal.WinAnim(winPeriod);
		float delay;
		foreach(Card card in cards)
		{
			delay = card.transform.position.x + 2;
			// (2-y) reverses the vertical order used when dealing, so higher cards leave first.
			delay += (2-card.transform.position.y)*5;
			delay = delay*hideCardsDelayFactor;
			card.Invoke("HideFromScene",delay);
		}
		Invoke("BuildCards",winPeriod);
	}

	void startTouchCallback(ref TapController.TouchData touchData, Vector2 pos)
	{
		findCardAnimal.BlowUpParticle(touchLocalController);
		var go = touchLocalController.GetTappedGameObject();

		if(go != null)
		{
			// A tap on the animal only plays its sad animation and returns, even after the game is
			// complete.
			FindCardAnimal ac = go.GetComponent<FindCardAnimal>();
			if(ac != null)
			{
				ac.SadAnim();
				return;
			}
		}

		if(isCompleted)
		{
			return;
		}

		if(go != null)
		{
			Card card = go.GetComponent<Card>();
			if(card != null)
			{
				// Ignores a second tap on the open card or on any card already face up.
				if(card == card1 || card.IsShowUp)
				{
					return;
				}
				SoundController.Instance.PlayClick();
				card.ShowUp();

				if(card1 == null)
				{
					// Starting a new pair flushes any mismatched pair still waiting, so at most
					// two unmatched cards stay face up.
					HideDiffrent();
					card1 = card;
				}
				else
				{
					if(card.frontSide.sprite == card1.frontSide.sprite)
					{
						// HideDiffrent skips fixed cards, so a pending hide cannot flip a matched
						// card back.
						card.isFixedAngle = true;
						card1.isFixedAngle = true;
						card.ShowUp();
						card1.ShowUp();
						fixedCount +=2;

						Debug.Log("fixedCount="+fixedCount+" neededCount="+neededCount);
						if(fixedCount>=neededCount)
						{
							isCompleted = true;
							Debug.Log("Find The Same Completed");
							RunWinSequence();
						}
						else
						{
							findCardAnimal.HappyAnim();
						}
					}
					else
					{
						cachedToHide.Clear();
						cachedToHide.Add(card);
						cachedToHide.Add(card1);
						// Cancelling before rescheduling restarts the 0.75 s wait for this pair.
						CancelInvoke("HideDiffrent");
						Invoke("HideDiffrent",0.75f);
					}
					card1 = null;
				}
			}
		}
	}
	void HideDiffrent()
	{
		foreach(Card card in cachedToHide)
		{
			if(!card.isFixedAngle)
			{
				card.HideUp();
			}
		}
		cachedToHide.Clear();
	}
}
