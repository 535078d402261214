/*
 * Keeps the game's state across scenes. At start it loads the player's data, calls GAStartSession,
 * checks the free animal and swaps the loading scene for the menu. Every move between scenes goes
 * through SwitchScene: the old scene is unloaded and the new one loaded additively, while
 * SearchLevelInScene records the new scene's Level in level and sets gameState. The rest serves
 * the cards and menus, with animal data read from animalLevels, the periodic free animal, and
 * unlocks after purchases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : Singleton<GameController>
{
    public enum GameState
    {
        MENU,
        GAME_PLAY,
        GAME_LOSE
    }

    [NonSerialized]
    public GameState gameState = GameState.MENU;

    [NonSerialized]
    public Level level;

    public FadePlane fadePlane;

    public Baterfly[] baterflyPrefabs;

    // The animals in card order; each Level names the scene that plays it.
    [SerializeField]
    private Level[] animalLevels;

    [SerializeField]
    private MainCamera mainCamera;

    [SerializeField]
    private string loadingScene;

    [SerializeField]
    private string menuScene;

    [SerializeField]
    private float freePeriodHours = 24f;

    /// <summary>
    /// With the default of 24, a free animal lasts one day; FreeTimeCheck compares the time since
    /// prevTime against this span.
    /// </summary>
    public TimeSpan freePeriod
    {
        get { return TimeSpan.FromHours(freePeriodHours); }
    }

    void Awake()
    {
        InitInstance();
    }

    void Start()
    {
        PlayerInfo.Instance.DeSerialize();
        PlayerInfo.Instance.GAStartSession();
        FreeTimeCheck();
        // The loading scene is the one open at start. toCards is false, so the menu opens on its
        // main page rather than the cards.
        StartCoroutine(SwitchScene(loadingScene, menuScene, false));
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Each pause ends the session and each resume starts a new one.
        if (pauseStatus)
            PlayerInfo.Instance.GAEndSession();
        else
            PlayerInfo.Instance.GAStartSession();
    }

    void OnApplicationQuit()
    {
        PlayerInfo.Instance.GAEndSession();
    }

    #region Animals

    public int GetAnimalCount()
    {
        return animalLevels.Length;
    }

    public string GetAnimalName(int id)
    {
        string sceneName = animalLevels[id].SceneName;
        // Keeps the part after the first underscore, so "Level_Cat" gives "Cat". With no
        // underscore, IndexOf gives -1 and the whole scene name comes back.
        return sceneName.Substring(sceneName.IndexOf('_') + 1);
    }

    public bool GetAnimalDefaultLockState(int id)
    {
        return animalLevels[id].IsLockByDefault;
    }

    public int GetAnimalPuzzlesCount(int id)
    {
        return animalLevels[id].puzzlesForLevel;
    }

    public Texture GetAnimalImage(int id)
    {
        return animalLevels[id].puzzleTex;
    }

    /// <summary>
    /// The card id and the scene id are the same index into animalLevels.
    /// </summary>
    public int GetAnimalSceneID(int id)
    {
        return id;
    }

    #endregion

    public MainCamera GetMainCamera()
    {
        return mainCamera;
    }

    public void SetCameraBackground(Color color)
    {
        mainCamera.GetComponent<Camera>().backgroundColor = color;
    }

    // Called by the Level of a scene that just loaded: the newest Level is the scene's.
    public void SearchLevelInScene()
    {
        Level[] levels = FindObjectsOfType<Level>();
        level = levels[levels.Length - 1];
        // -1 remains when the scene matches no entry in animalLevels. If scene names repeat, the
        // last match wins.
        level.sceneID = -1;
        for (int i = 0; i < animalLevels.Length; i++)
        {
            if (animalLevels[i].SceneName == level.SceneName)
                level.sceneID = i;
        }
        // SwitchScene reads this state once the load finishes to choose between the game menu and
        // the cards.
        gameState = level.IsSceneLevel ? GameState.GAME_PLAY : GameState.MENU;
    }

    public void PlayLvl()
    {
        // nextLvl wraps around the animal list: with 10 animals, a nextLvl of 12 plays animal 2.
        int id = PlayerInfo.Instance.nextLvl % GetAnimalCount();
        if (!PlayerInfo.Instance.IsSceneAwailable(id))
        {
            Debug.Log("PlayLvl: " + GetAnimalName(id) + " is locked");
            return;
        }
        PlayerInfo.Instance.lvl = id;
        // level still holds the scene being left, and its SceneName is the one unloaded.
        StartCoroutine(SwitchScene(level.SceneName, animalLevels[id].SceneName, false));
    }

    public void ToMainMenuCardsLvl()
    {
        StartCoroutine(SwitchScene(level.SceneName, menuScene, true));
    }

    IEnumerator SwitchScene(string from, string to, bool toCards)
    {
        // level stays null until the new scene's Level reports in, so OnBackBtnPress ignores the
        // back button during a switch.
        level = null;
        // Only the load is awaited, not the unload.
        SceneManager.UnloadSceneAsync(from);
        yield return SceneManager.LoadSceneAsync(to, LoadSceneMode.Additive);

        if (gameState == GameState.GAME_PLAY)
        {
            AbstractMenu.ShowMenu(AbstractMenu.MenuListID.GAME);
            fadePlane.FadeOut();
        }
        else if (toCards)
        {
            (level as MainMenuLevel).mainMenuHelper.GoToCardsInstrantly();
        }
    }

    public void OnBackBtnPress()
    {
        if (level == null)
            return;

        // Under the locked pause a level is left only by holding its back button.
        if (gameState == GameState.GAME_PLAY)
        {
            if (!PlayerInfo.Instance.isPauseLocked)
                ((GameMenu)AbstractMenu.GetMenu(AbstractMenu.MenuListID.GAME)).OnMenu();
        }
        else if (level is MainMenuLevel)
        {
            (level as MainMenuLevel).mainMenuHelper.GoToMain();
        }
    }

    #region Free animal

    // A new free animal when there is none yet or the period is over; true when the free animal changed.
    public bool FreeTimeCheck()
    {
        int freeLevel = PlayerInfo.Instance.freeLevel;
        // A negative freeLevel means none is set and forces a pick even inside the period. With a
        // 24-hour period, prevTime 10 hours ago and freeLevel 3, it returns false and nothing
        // changes.
        if (freeLevel >= 0 && DateTime.Now - PlayerInfo.Instance.prevTime < freePeriod)
            return false;

        SetRandomFreePuzzle();
        // Compared with the value read before the pick, so the result is false when no locked
        // animal was left to choose.
        return PlayerInfo.Instance.freeLevel != freeLevel;
    }

    public void SetRandomFreePuzzle()
    {
        PlayerInfo info = PlayerInfo.Instance;
        List<int> locked = new List<int>();
        for (int i = 0; i < GetAnimalCount(); i++)
        {
            // The current free animal is left out of the candidates, so any new pick differs from
            // it.
            if (info.AwailableSceneState(i) == 0 && !info.IsAnimalLevelOpen(i) && info.freeLevel != i)
                locked.Add(i);
        }

        // The period's free animal is the first still locked one the notifications announced (nextFree); random when none is.
        int scheduled = info.nextFree.Values.FirstOrDefault(locked.Contains, -1);
        if (scheduled >= 0)
            info.freeLevel = scheduled;
        else if (locked.Count > 0)
            info.freeLevel = locked[UnityEngine.Random.Range(0, locked.Count)];

        // prevTime is reset even when nothing was picked, so the next check waits a full period
        // again.
        info.SetPrevTime(DateTime.Now);
        info.BuildNotification(true);
        info.Serrialize();
    }

    public void SetFisrtLockTapped(int id)
    {
        PlayerInfo.Instance.firstLockedTapped = id;
        // Also written straight to PlayerPrefs under "firstFree", separate from PlayerInfo's own
        // save.
        PlayerPrefs.SetInt("firstFree", id);
        PlayerInfo.Instance.Serrialize();
    }

    #endregion

    #region Purchases

    // Product "kidsgame.level.N" opens the animal N-1.
    public void OnPurchaseLevel(string productId, bool didSucceed)
    {
        if (!didSucceed)
            return;

        // Takes the number after the last dot, minus one: "kidsgame.level.3" unlocks id 2. A
        // suffix that is not a number makes int.Parse throw.
        int id = int.Parse(productId.Substring(productId.LastIndexOf('.') + 1)) - 1;
        PlayerInfo.Instance.UnlockScene(id);
    }

    public void OnPurchaseFullGame(string productId, bool didSucceed)
    {
        if (didSucceed)
            PlayerInfo.Instance.BuyFullGame();
    }

    #endregion
}
