/*
 * Loading screen that, after a set delay, loads the 0_Init scene additively. It then fades in the
 * fade plane once loading passes 0.9 progress or completes. Meanwhile it finds a Worm, calls its
 * StartAction three times and then keeps its speedUpFactor at 3.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ProgressBar : MonoBehaviour
{
	Worm worm;
	[SerializeField]
	private FadePlane fadePlane;
	AsyncOperation async;

	[SerializeField]
    float delay;
    [SerializeField]
    float iosPos;

	private float cachedProgress;
	private float nextProgress;

	void Awake()
	{
		CancelInvoke("StartLoadAsyncMainMenu");
		Invoke("StartLoadAsyncMainMenu", delay);
	}

	void StartLoadAsyncMainMenu()
	{
		StartCoroutine("LoadMainMenuLevel");
	}

	bool isFadeShow;
	void LoadMainMenu()
	{
		// Both the flag and IsFaded guard this, so the per-frame calls from Update start only one
		// fade.
		if (isFadeShow || fadePlane.IsFaded)
			return;

		isFadeShow = true;
		fadePlane.FadeIn(fadeEnd);		
	}

	void fadeEnd()
	{
		isFadeShow = false;
	}
	
	IEnumerator LoadMainMenuLevel() 
	{
		Debug.Log("start fist loading");

		if (async == null)
		{
			async = SceneManager.LoadSceneAsync("0_Init", LoadSceneMode.Additive);
			yield return async;
		}
		else
		{
			yield return 0;
		}

		LoadMainMenu();
		while (isFadeShow)
		{
			yield return new WaitForSeconds(0.1f);
		}

		Debug.Log("loading end : " + async.isDone);  
	}

	void Update()
	{
		if(async != null)
		{
			if(async.progress > 0.9f)
			{
				LoadMainMenu();
			}
		}


		if(worm == null)
		{
			worm = FindObjectOfType<Worm>();
			worm.StartAction();
			worm.StartAction();
			worm.StartAction();
		}
		else
		{
			worm.speedUpFactor = 3f;
		}
	}
}
