/*
 * Base component for a level scene. On Awake it registers with the game controller, sets the main
 * camera's active state and reloads sound data. On Start it applies the background colour and
 * audio, schedules a butterfly spawn after 20 seconds, and calls the OnStartLevel hook that
 * subclasses override. It also keeps the level's animal list through AddAnimal and RemoveAnimal.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour
{
	[SerializeField]
	protected bool isInScene;
	
	public bool IsInScene
	{
		get { return isInScene; }
	}

	[SerializeField]
	public Object Scene;
	public string SceneName;

	[SerializeField]
	protected Color backgroundColor;

	protected Baterfly baterfly;
	[SerializeField]
	public int puzzlesForLevel;
	public Texture puzzleTex;

	[SerializeField]
	private AudioClip backgroundAudio;

	protected List<Animal> sceneAnimals = new List<Animal>();

	public List<BaterflyPoint> buterflyPoints = new List<BaterflyPoint>();
	public Vector2 buterflyLimmits = new Vector2(-0.8f, 0.8f);
	[SerializeField]
	protected float baterflyZ = -2f;

	public float BaterflyZ
	{
		get { return baterflyZ; }
	}

	[SerializeField]
	private bool enableMainCamera = true;
	[SerializeField]
	private bool isLockByDefault = true;
	public bool IsLockByDefault
	{
		get
		{
			return isLockByDefault;
		}
	}

	[SerializeField]
	private bool isSceneLevel = true;
	public bool IsSceneLevel
	{
		get
		{
			return isSceneLevel;
		}
	}

	[System.NonSerialized]
	public int sceneID = -1;

	[SerializeField]
	private bool shootButterFly = true;

	void Awake()
	{
		Singleton<GameController>.Instance.SearchLevelInScene();
		Singleton<GameController>.Instance.GetMainCamera().gameObject.SetActive(enableMainCamera);

		// Only the part after the first underscore is passed: a name such as A_B reloads B, and a
		// name without an underscore skips the reload.
		string[] sceneNameSplitted = SceneName.Split('_');
		if (sceneNameSplitted.Length > 1)
		{
			Singleton<SoundController>.Instance.ReloadXML(sceneNameSplitted[1]);
		}
	}
	
	void Start()
	{
		Invoke("MakeButerFly", 20f);

		Singleton<GameController>.Instance.SetCameraBackground(backgroundColor);
		if(backgroundAudio != null)
		{
			Singleton<SoundController>.Instance.SwitchBackground(backgroundAudio, true);
		}

		OnStartLevel();
	}
	
	void MakeButerFly()
	{
		// The null check allows at most one butterfly per level; it spawns at (1000, 1000,
		// baterflyZ) and is parented to the level's transform.
		if(baterfly == null && Singleton<GameController>.Instance.baterflyPrefabs != null && shootButterFly)
		{
			baterfly = Instantiate(Singleton<GameController>.Instance.baterflyPrefabs[UnityEngine.Random.Range(0, Singleton<GameController>.Instance.baterflyPrefabs.Length)], new Vector3(1000, 1000, baterflyZ), Quaternion.identity) as Baterfly;
			baterfly.transform.SetParent(transform);
		}
	}

	public virtual void OnStartLevel()
	{

	}

	public void AddAnimal(Animal animal)
	{
		sceneAnimals.Add(animal);
	}

	public void RemoveAnimal(Animal animal)
	{
		sceneAnimals.Remove(animal);
	}

	void Update()
	{
	}

	void OnDrawGizmos()
	{
	}
}
