/*
 * Arranges a shareable picture by choosing which children of animalHolder stay visible, and
 * forwards share, like and rate requests to the DataSender.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class SharePictureBuilder : MonoBehaviour 
{
	[SerializeField] Transform animalHolder;
	[SerializeField] Transform[] fixedAnimal;

	[SerializeField] DataSender dataSender;

	[SerializeField] bool isOneAnimalOnly;
	[SerializeField] int mainAnimals = 5;
	
	[SerializeField] Text text;
	[SerializeField] Text textShadow;

	void Awake()
	{
		// Collects every child not listed in fixedAnimal; only these can be hidden in the
		// multi-animal case.
		List<Transform> unfixedAnimals= new List<Transform>(animalHolder.childCount);
		foreach(Transform t in animalHolder)
		{
			bool isFixed = false;
			foreach(Transform fixT in fixedAnimal)
			{
				if(t == fixT)
				{
					isFixed = true;
					break;
				}
			}
			if(!isFixed)
			{
				unfixedAnimals.Add(t);
			}
		}

		// One-animal mode hides every child and shows one random child, fixed ones included.
		if(isOneAnimalOnly)
		{
			foreach(Transform t in animalHolder)
			{
				t.gameObject.SetActive(false);
			}
			animalHolder.GetChild(UnityEngine.Random.Range(0,animalHolder.childCount)).gameObject.SetActive(true);
		}
		else
		{
			// Otherwise it hides up to mainAnimals random unfixed children: with 8 children, 2
			// fixed and mainAnimals 5, 5 of the 6 unfixed go, leaving 3 shown.
			for(int i=0, count=Mathf.Min(mainAnimals,unfixedAnimals.Count);i<count;i++)
			{
				int next = UnityEngine.Random.Range(0,unfixedAnimals.Count);
				unfixedAnimals[next].gameObject.SetActive(false);
				unfixedAnimals.RemoveAt(next);
			}
		}
	}
	public void Share(DataSender.ConfirmReturn confirmReturn)
	{
		string mainTxt = LocalizationController.Instance.GetStr("SHARE_MESS");
		string alertTxt = LocalizationController.Instance.GetStr("SHARE_GAME_HEADER");
		// The header goes to the visible text and its shadow, and the message body goes to the
		// share call.
		text.text = alertTxt;
		textShadow.text = alertTxt;
		dataSender.ShareToTwitter(mainTxt,confirmReturn,false);
	}
	public void FaceBookLike(DataSender.ConfirmReturn confirmReturn)
	{
		dataSender.FaceBookLikePage(confirmReturn);
	}
	public void RateGame(DataSender.ConfirmReturn confirmReturn)
	{
		dataSender.RateTheGame(confirmReturn);
	}
}
