/*
 * Lays out a grid of animal puzzle cards, reacts to taps on them and runs the unlock flow for
 * locked ones. Start builds one card per animal, and OnEnable lays them out again in rows each
 * time the object is enabled. A tap on an available card fades the screen and opens its level
 * through the main menu. A tap on a locked card zooms it in, darkens the screen and, two seconds
 * later, shows a reward pop-up whose buttons lead to a rewarded video, a rate/share/like action or
 * an in-app purchase. cachedSceneID and tapedCard carry the chosen card through all of these
 * callbacks, and ReturnCardOnPlace undoes the zoom. A pending reward is stored in PlayerPrefs
 * before the app is left and granted in Start if it is still set there.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardsTabletController : MonoBehaviour
{

    [SerializeField]
    CardData CardPrefab;
    [SerializeField]
    CardData CardFreePrefab;
    [SerializeField]
    private TouchLocalController touchLocalController;
    [SerializeField]
    private Camera menuCamera;
    [SerializeField]
    private Renderer blackPlane;
    [SerializeField]
    private Transform book;
    [SerializeField]
    SharePictureBuilder[] sharePictureBuilders;
    /// <summary>
    /// One card per animal, indexed by layout slot; each card's levelID holds the animal index, and
    /// cardsByID maps levelID back to the card.
    /// </summary>
    CardData[] cards;
    CardData tapedCard;
    /// <summary>
    /// Start fills this with Add, so a duplicate levelID would throw; OnEnable replaces entries
    /// through the indexer instead.
    /// </summary>
    Dictionary<int, CardData> cardsByID = new Dictionary<int, CardData>();
    /// <summary>
    /// False while a card is fading or zoomed, and for timeToUnlockNextPress seconds after
    /// ReturnCardOnPlace.
    /// </summary>
    bool canPressNextCard = true;
    bool isPuzzleEnter;
    bool isZoomingIn;
    /// <summary>
    /// Seconds since the zoom began; Update only starts darkening blackPlane once this passes 1.
    /// </summary>
    float zoomingTime;
    /// <summary>
    /// Card built from CardFreePrefab for PlayerInfo.freeLevel, or null; OnEnable compares
    /// lastFreePuzzle with freeLevel to decide whether to rebuild it.
    /// </summary>
    CardData freeCard;
    int lastFreePuzzle = -1;
    /// <summary>
    /// Base card scale: available cards get 1.05x (19.425) and locked ones get 0.93x (17.205).
    /// </summary>
    float scale = 18.5f;


    public bool IsPuzzleEnter
    {
        get
        {
            return isPuzzleEnter;
        }
    }
    #region MonoBehaviour

    void Awake()
    {
        // Projects the top-right screen corner onto the card plane to get half-extents, adds a
        // 1-unit margin, then doubles them so the plane covers the view. For example, a corner at
        // (10, 6) gives a scale of (22, 14).
        Vector3 screenSize = touchLocalController.GetTapOnPlane(new Vector2(Screen.width, Screen.height), new Vector3(0, 0, -1f), transform.position.z);
        screenSize.x += 1f;
        screenSize.y += 1f;
        blackPlane.transform.localScale = new Vector3(screenSize.x * 2f, screenSize.y * 2f, 1f);

        Singleton<CommercialController>.Instance.CacheRewardVideo();
    }

    void Start()
    {
        // An id of 0 or more means a reward was requested but not confirmed before the app
        // stopped. Type 0 is a video, and 1, 2 and 3 are rate, share and like, as written by
        // ShowRewardedVideo and ShowShare.
        int id = PlayerPrefs.GetInt("AdditionalWait", -1);
        int type = PlayerPrefs.GetInt("AdditionalWaitType", -1);
        if (id >= 0)
        {
            cachedSceneID = id;
            if (cachedSceneID >= 0)
            {
                BuyFree(cachedSceneID);
                // Setting the matching flag to 2 stops ShowShare, which only acts on value 1, from
                // offering that action again.
                if (type == 1)
                {
                    Singleton<PlayerInfo>.Instance.canRatePuzzle = (IntEnc)2;
                 }
                else if (type == 2)
                {
                    Singleton<PlayerInfo>.Instance.canSharePuzzle = (IntEnc)2;
                }
                else if (type == 3)
                {
                    Singleton<PlayerInfo>.Instance.canLikePuzzle = (IntEnc)2;
                }
                // Clearing both keys and serializing ensures the pending reward is granted only
                // once.
                PlayerPrefs.SetInt("AdditionalWait", -1);
                PlayerPrefs.SetInt("AdditionalWaitType", -1);
                Singleton<PlayerInfo>.Instance.Serrialize();

            }
        }
        touchLocalController.startTouchCallback = CardPress;


        cards = new CardData[Singleton<GameController>.Instance.GetAnimalCount()];

        // unlcokCards collects locked animals other than the stored first-free one; unlockedCards
        // collects those unlocked by default.
        List<int> unlcokCards = new List<int>();
        List<int> unlockedCards = new List<int>();
        int firstFreeCard = PlayerPrefs.GetInt("firstFree", -1);
        for (int i=0; i<cards.Length; ++i)
        {
            if (!Singleton<GameController>.Instance.GetAnimalDefaultLockState(i))
            {
                unlockedCards.Add(i);
            } else
            {
                if (i != firstFreeCard)
                {
                    unlcokCards.Add(i);
                }
            }
        }

        bool lastChoosed = false;

        // Slots are filled with the default-unlocked animals first, then firstFreeCard if it is
        // set, then the remaining locked animals in index order. For example, with 6 animals, 0
        // and 1 unlocked, and firstFree 4, the order is 0, 1, 4, 2, 3, 5.
        for (int i = 0; i < cards.Length; ++i)
        {
            int rand = -1;
            int cardLevel = -1;
            if (i < unlockedCards.Count)
            {
                rand = unlockedCards[i];
                cardLevel = rand;
            } else
            {
                if (!lastChoosed && firstFreeCard != -1)
                {
                    lastChoosed = true;
                    cardLevel = firstFreeCard;
                } else
                {
                    // Always takes the head of the list, so locked cards keep their index order.
                    rand = 0;
                    cardLevel = unlcokCards[rand];
                    unlcokCards.RemoveAt(rand);
                }
            }
            if (cardLevel == (int)Singleton<PlayerInfo>.Instance.freeLevel)
            {
                lastFreePuzzle = cardLevel;
                cards[i] = Instantiate(CardFreePrefab);

                freeCard = cards[i];
            } else
                cards[i] = Instantiate(CardPrefab);
            cards[i].levelID = cardLevel;


            cards[i].transform.SetParent(transform, false);

            cardsByID.Add(cards[i].levelID, cards[i]);

            // Locked cards get a puzzle preview whose grid side is the rounded square root of the
            // piece count (9 or 10 pieces give 3x3). The holder is then scaled down by the default
            // grid size.
            if (!Singleton<PlayerInfo>.Instance.IsSceneAwailable(cards[i].levelID))
            {
                int gridSize = Mathf.RoundToInt(Mathf.Sqrt(Singleton<GameController>.Instance.GetAnimalPuzzlesCount(cards[i].levelID)));

                cards[i].puzzleMenuHolder.puzzleLevelID = cards[i].levelID;
                cards[i].puzzleMenuHolder.BuildPuzzle(new Vector2(gridSize, gridSize), 0, -1f);
                cards[i].puzzleMenuHolder.touchLocalController = touchLocalController;
                cards[i].puzzleMenuHolder.transform.localScale = new Vector3(1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.x, 1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.y, 1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.y);
                cards[i].SetMesh(true);
            } else
            {
                cards[i].SetMesh();
            }
        }

        // Unity calls OnEnable before Start, while cards is still null, so isEnable makes that
        // first call return early. Setting it here and calling OnEnable runs the layout once the
        // cards exist.
        isEnable = true;

        OnEnable();
    }

    /// <summary>
    /// Tap handler. It ignores taps during a zoom or the post-return delay. It picks the card
    /// centre nearest the tap, comparing squared distances below 179 (about 13.4 units), and does
    /// nothing if no card is that close.
    /// </summary>
    public void CardPress(ref TapController.TouchData touchData, Vector2 pos)
    {
        if (isZoomingIn || !canPressNextCard)
            return;
        Vector2 tapedPos = touchLocalController.GetScreenToSceneCoord(pos);
        float minDist = 179.0f;
        CardData nextCard = null;
        foreach(CardData card in cards)
        {
            Vector2 cardPos = card.transform.position;
            float dist = (tapedPos - cardPos).sqrMagnitude;
            if (dist<minDist)
            {
                minDist = dist;
                nextCard = card;
            }
        }

        if (nextCard == null)
            return;

        Singleton<SoundController>.Instance.PlayClick();



        int nextLevelID = nextCard.levelID;
        // Blocks UI input until EndCardpress or PuzzleRewardPopUp turns it back on.
        Singleton<GUIController>.Instance.SetEventSystemActive(false);

            cachedSceneID = nextLevelID;

            // An available card waits for the fade to finish before EndCardpress runs; a locked
            // card goes on at once.
            if (Singleton<PlayerInfo>.Instance.IsSceneAwailable(cachedSceneID))
            {

                canPressNextCard = false;
                Singleton<GameController>.Instance.fadePlane.FadeIn(EndCardpress);
            }
            else
            {
                EndCardpress();
            }
    }

    /// <summary>
    /// Level id of the last tapped card, or of a pending reward from Start; every reward and
    /// purchase callback acts on this value.
    /// </summary>
    int cachedSceneID = 0;

    SharePictureBuilder shareBuilder;

    /// <summary>
    /// Opens an available level or starts the locked-card zoom, then logs the tap. The analytics
    /// type stays UNLOCK for available non-free levels, becomes FREE for the free level and LOCK
    /// for locked ones.
    /// </summary>
    void EndCardpress()
    {

        zoomingTime = 0f;
        isZoomingIn = true;

        // Drops pending Invokes such as SetCanPressNextCard and ShowFreePuzzle left over from an
        // earlier return.
        CancelInvoke();

        MyAnalytics.AnalyticCardTapped.Type cardTapType = MyAnalytics.AnalyticCardTapped.Type.UNLOCK;

        if (Singleton<PlayerInfo>.Instance.IsSceneAwailable(cachedSceneID))
        {
            if ((int)cachedSceneID == (int)Singleton<PlayerInfo>.Instance.freeLevel)
            {
                cardTapType = MyAnalytics.AnalyticCardTapped.Type.FREE;
            }

            Singleton<GUIController>.Instance.SetEventSystemActive(true);
            // The card index is converted to a scene id before the main menu loads it, and the
            // menu camera is switched off.
            int animalSceneID = Singleton<GameController>.Instance.GetAnimalSceneID(cachedSceneID);
            menuCamera.gameObject.SetActive(false);
            (Singleton<GUIController>.Instance.GetMenu(AbstractMenu.MenuListID.MAIN) as MainMenu).OnSelcetedLevelPress(animalSceneID);
        } else
        {
            cardTapType = MyAnalytics.AnalyticCardTapped.Type.LOCK;

            isPuzzleEnter = true;
            // Throws if no card has this id; Start and OnEnable register every card here.
            tapedCard = cardsByID[cachedSceneID];
            blackPlane.gameObject.SetActive(true);
            // The plane starts fully transparent; Update raises its alpha after the first second
            // of zoom.
            blackPlane.material.color = new Color(0f, 0f, 0f, 0f);
            blackPlane.transform.SetAsLastSibling();


            // A value of -1 means no locked card has been tapped yet; the first one is recorded
            // and its preview is rebuilt.
            if (Singleton<PlayerInfo>.Instance.firstLockedTapped == (IntEnc)(-1))
            {
                Singleton<GameController>.Instance.SetFisrtLockTapped(tapedCard.levelID);
                int gridSize = Mathf.RoundToInt(Mathf.Sqrt(Singleton<GameController>.Instance.GetAnimalPuzzlesCount(tapedCard.levelID)));

                tapedCard.puzzleMenuHolder.BuildPuzzle(new Vector2(gridSize, gridSize), 0, -1f);
            }
            tapedCard.RunZoomToMe();
            canPressNextCard = false;

            // Hides the free-card button while zoomed; ShowFreePuzzle brings it back after the
            // return.
            if (freeCard != null)
                freeCard.freeBtn.SetButtonVisible(false);

            
            Singleton<PopUpController>.Instance.CloseAll();

            CancelInvoke();
            // The two-second delay leaves time for the zoom before the pop-up appears.
            Invoke("PuzzleRewardPopUp", 2f);
        }

        Singleton<PlayerInfo>.Instance.GAcardTapCount ( new MyAnalytics.AnalyticCardTapped ( cardTapType , Singleton<GameController>.Instance.GetAnimalName(cachedSceneID) ) );


    }

    bool isChildProtectPassed = false;

    /// <summary>
    /// Hides all menus, shows the reward pop-up, and re-enables the input that CardPress disabled.
    /// </summary>
    void PuzzleRewardPopUp()
    {
        AbstractMenu.HideAll();
        if (!isChildProtectPassed)
        {
            ShowRewardMenu();
        }
        else
        {
            ShowRewardMenu();
        }

        Singleton<GUIController>.Instance.SetEventSystemActive(true);
    }

    void ShowRewardMenu()
    {
        // Does nothing while this object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
            return;

        isChildProtectPassed = true;

        // Close and cancel both return the card; the other buttons route to the unlock paths
        // below. Failed rewards and partial collections come back here for the same cachedSceneID.
        PuzzleRewardPopUp rewardMenu = (PuzzleRewardPopUp)Singleton<PopUpController>.Instance.ShowPopUp("PuzzleRewardPopUp", true);
        rewardMenu.closeCallback = ReturnCardOnPlace;
        rewardMenu.cancelBtnCallback = ReturnCardOnPlace;
        rewardMenu.focusedLevelID = cachedSceneID;

        rewardMenu.onPlus1Press = ShowRewardedVideo;
        rewardMenu.onSharePress = ShowShare;
        rewardMenu.onPurchaceLevelPress = CollectLevel;
        rewardMenu.onPurchaceGamePress = PurchaseGame;
        rewardMenu.onRestore = OnRestore;

        Singleton<CommercialController>.Instance.CacheRewardVideo();
    }

    void ShowRewardedVideo()
    {
        // The pending reward is saved before the video starts, so Start can still grant it if the
        // app stops before the callback. Type 0 maps to the ADS unlock.
        PlayerPrefs.SetInt("AdditionalWaitType", 0);
        PlayerPrefs.SetInt("AdditionalWait", cachedSceneID);
        PlayerPrefs.Save();
        Singleton<PlayerInfo>.Instance.isParentUnlocked = true;
        // If the video cannot be shown, the pending reward is cleared and an error pop-up is
        // shown, whose close reopens the reward menu.
        if (!Singleton<CommercialController>.Instance.ShowRewardVideo(isWatched => RewardedSucceded(isWatched)))
        {
            PlayerPrefs.SetInt("AdditionalWait", -1);
            PopUp popUp = Singleton<PopUpController>.Instance.ShowPopUp("ErrorPopUp", true);
            popUp.closeCallback = ShowRewardMenu;
        }
    }

    void ShowShare()
    {
        int shareType = 0;
        // Instantiates a random builder prefab; OnShareEnd destroys it.
        shareBuilder = GameObject.Instantiate(sharePictureBuilders[Random.Range(0, sharePictureBuilders.Length)]);
        Singleton<PlayerInfo>.Instance.isParentUnlocked = true;
        // Starts the first action whose flag is 1, in the order rate, share, like, and stores that
        // type as the pending reward. If no flag is 1, no action starts and type 0 is stored.
        if (Singleton<PlayerInfo>.Instance.canRatePuzzle == (IntEnc)1)
        {
            shareType = 1;
            shareBuilder.RateGame(OnShareEnd);
        } else if (Singleton<PlayerInfo>.Instance.canSharePuzzle == (IntEnc)1)
        {
            shareType = 2;
            shareBuilder.Share(OnShareEnd);
        } else if (Singleton<PlayerInfo>.Instance.canLikePuzzle == (IntEnc)1)
        {
            shareType = 3;
            shareBuilder.FaceBookLike(OnShareEnd);
        }
        PlayerPrefs.SetInt("AdditionalWaitType", shareType);
        PlayerPrefs.SetInt("AdditionalWait", cachedSceneID);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Checks the flags in the same order as ShowShare, so on success it marks and rewards the same
    /// action that was started. On failure it shows an error pop-up that leads back to the reward
    /// menu.
    /// </summary>
    void OnShareEnd(bool isSuccsed)
    {
        Debug.Log("OnShareEnd : isSuccsed=" + isSuccsed);
        PlayerPrefs.SetInt("AdditionalWait", -1);
        if (shareBuilder != null)
            GameObject.Destroy(shareBuilder.gameObject);
        shareBuilder = null;
        if (isSuccsed)
        {
            if (Singleton<PlayerInfo>.Instance.canRatePuzzle == (IntEnc)1)
            {
                Singleton<PlayerInfo>.Instance.canRatePuzzle = (IntEnc)2;
                RewardedSucceded(isSuccsed, 1);
            }
            else if (Singleton<PlayerInfo>.Instance.canSharePuzzle == (IntEnc)1)
            {
                Singleton<PlayerInfo>.Instance.canSharePuzzle = (IntEnc)2;
                RewardedSucceded(isSuccsed, 2);
            }
            else if (Singleton<PlayerInfo>.Instance.canLikePuzzle == (IntEnc)1)
            {
                Singleton<PlayerInfo>.Instance.canLikePuzzle = (IntEnc)2;
                RewardedSucceded(isSuccsed, 3);
            }
        } else
        {
            PopUp popUp = Singleton<PopUpController>.Instance.ShowPopUp("ErrorPopUp", true);
            popUp.closeCallback = ShowRewardMenu;
        }
    }

    /// <summary>
    /// type 0 (the default) logs as ADS, and 1 to 3 log as RATE, SHARE and LIKE. On success,
    /// closing the collect pop-up runs CollectPuzzles, and the granted pieces are saved at once. On
    /// failure the reward menu is shown again.
    /// </summary>
    void RewardedSucceded(bool isSuccsed, int type=0)
    {
        PlayerPrefs.SetInt("AdditionalWait", -1);
        MyAnalytics.AnalyticUnlocking.Type unlockType = MyAnalytics.AnalyticUnlocking.Type.ADS;

        if (type == 1)
            unlockType = MyAnalytics.AnalyticUnlocking.Type.RATE;
        else if (type == 2)
            unlockType = MyAnalytics.AnalyticUnlocking.Type.SHARE;
        else if (type == 3)
            unlockType = MyAnalytics.AnalyticUnlocking.Type.LIKE;

        Singleton<PlayerInfo>.Instance.GAunlocking(new MyAnalytics.AnalyticUnlocking(unlockType, Singleton<GameController>.Instance.GetAnimalName(cachedSceneID), isSuccsed));

        if (isSuccsed)
        {
            PopUp collectPop = Singleton<PopUpController>.Instance.ShowPopUp("CollectPopUp", true);
            collectPop.closeCallback = CollectPuzzles;
            BuyFree(cachedSceneID);
            Singleton<PlayerInfo>.Instance.Serrialize();

            tapedCard.puzzleMenuHolder.ShowUnlockedPuzzle();
        } else
        {
            ShowRewardMenu();
        }

        Singleton<Notification>.Instance.RequestForLocalNotify();
    }

    /// <summary>
    /// Grants three pieces if none of the level is unlocked yet, otherwise one. For example, 0
    /// unlocked gives 3, and 2 unlocked gives 3.
    /// </summary>
    void BuyFree(int sceneID)
    {
        if (Singleton<PlayerInfo>.Instance.UnlockedPuzzlesCount(sceneID) == 0)
            {
                Singleton<PlayerInfo>.Instance.BuyPuzzle(sceneID);
                Singleton<PlayerInfo>.Instance.BuyPuzzle(sceneID);
                Singleton<PlayerInfo>.Instance.BuyPuzzle(sceneID);
            }
            else
            {
                Singleton<PlayerInfo>.Instance.BuyPuzzle(sceneID);
            }
    }

    /// <summary>
    /// After 1.4 s, returns the card if the whole level is now open, otherwise offers the reward
    /// menu again.
    /// </summary>
    void CollectPuzzles()
    {
        tapedCard.puzzleMenuHolder.UpdatePuzzlesUnlock();

        if (Singleton<PlayerInfo>.Instance.IsAnimalLevelOpen(cachedSceneID))
        {
            Invoke("ReturnCardOnPlace", 1.4f);
        } else
        {
            Invoke("ShowRewardMenu", 1.4f);
        }
    }

    /// <summary>
    /// Unlocks one piece every 0.11 to 0.145 s, refreshing the preview, until 3 are unlocked, then
    /// shows the reward menu.
    /// </summary>
    void FirstPuzzleReward()
    {
            if (Singleton<PlayerInfo>.Instance.UnlockedPuzzlesCount(cachedSceneID) < 3)
            {
                Singleton<PlayerInfo>.Instance.BuyPuzzle(cachedSceneID);

                tapedCard.puzzleMenuHolder.UpdatePuzzlesUnlock();
                Invoke("FirstPuzzleReward", Random.Range(0.11f, 0.145f));
            }
            else
            {
                Invoke("ShowRewardMenu", 1.4f);
            }
    }

    void CollectLevel()
    {
        Singleton<PlayerInfo>.Instance.isParentUnlocked = true;
        DefaultPopUp t = (DefaultPopUp)Singleton<PopUpController>.Instance.ShowPopUp("Transaction", true);
        t.SetContent(null, null, null, Singleton<LocalizationController>.Instance.GetStr("TRANSACTION_POP_MESS"));
        // The product id is built from the level id plus one, so level 0 uses suffix 1. The
        // transaction pop-up stays up until the callback closes it.
        Singleton<InApp>.Instance.PurchaceNonConsumable("kidsgame.level." + (cachedSceneID + 1), OnLevelPurchaseComplited);
    }

    /// <summary>
    /// Closes the transaction pop-up, logs the result and reports it to GameController. Success
    /// unlocks the pieces one by one; failure returns the card.
    /// </summary>
    void OnLevelPurchaseComplited(string v, bool didSucceed)
    {
        Singleton<PopUpController>.Instance.CloseFrontPopUp();
        Singleton<PlayerInfo>.Instance.GAunlocking(new MyAnalytics.AnalyticUnlocking(MyAnalytics.AnalyticUnlocking.Type.INAPP, Singleton<GameController>.Instance.GetAnimalName(cachedSceneID), didSucceed));

        Singleton<GameController>.Instance.OnPurchaseLevel(v, didSucceed);

        if (didSucceed)
        {

            MyAnalytics.GAMakeInnApp(v, Singleton<PlayerInfo>.Instance.levelPrice, "USD");

            PuzzleOpen();

        } else
        {
            ReturnCardOnPlace();
        }
    }

    /// <summary>
    /// Calls BuyPuzzle repeatedly, refreshing the preview each time so pieces appear in turn, until
    /// it returns false. The card is then returned 1.5 s later.
    /// </summary>
    void PuzzleOpen()
    {
        if (Singleton<PlayerInfo>.Instance.BuyPuzzle(cachedSceneID))
        {
            tapedCard.puzzleMenuHolder.UpdatePuzzlesUnlock();
            Invoke("PuzzleOpen", Random.Range(0.11f, 0.145f));
        }
        else
        {
            Invoke("ReturnCardOnPlace", 1.5f);
        }
    }

    

    void PurchaseGame()
    {
        Singleton<PlayerInfo>.Instance.isParentUnlocked = true;
        DefaultPopUp t = (DefaultPopUp)Singleton<PopUpController>.Instance.ShowPopUp("Transaction", true);
        t.SetContent(null, null, null, Singleton<LocalizationController>.Instance.GetStr("TRANSACTION_POP_MESS"));
        Singleton<InApp>.Instance.PurchaceNonConsumable("creatureseekers.full.game", OnFullGamePurchaseComplited);
    }

    /// <summary>
    /// Same flow as a level purchase, but success returns the tapped card and animates every other
    /// locked card.
    /// </summary>
    void OnFullGamePurchaseComplited(string v, bool didSucceed)
    {
        Singleton<PopUpController>.Instance.CloseFrontPopUp();
        Singleton<PlayerInfo>.Instance.GAunlocking(new MyAnalytics.AnalyticUnlocking(MyAnalytics.AnalyticUnlocking.Type.FULL, Singleton<GameController>.Instance.GetAnimalName(cachedSceneID), didSucceed));

        Singleton<GameController>.Instance.OnPurchaseFullGame(v, didSucceed);

        if (didSucceed)
        {

            MyAnalytics.GAMakeInnApp(v, Singleton<PlayerInfo>.Instance.fullGamePrice, "USD");

            ReturnCardOnPlace();

            // Each other locked card gets a target scale and tilt, and RunPurchase starts after a
            // random 0 to 1.5 s delay so the cards animate one after another.
            foreach (CardData c in cards)
            {
                if (!c.IsUnlocked && c != tapedCard)
                {
                    c.finalScale = new Vector3(scale * 1.05f, scale * 1.05f, scale * 1.05f);
                    c.finalRotate = Quaternion.Euler(0f, 0f, Random.Range(-5f, 5f));
                    c.Invoke("RunPurchase", Random.Range(0f, 1.5f));
                }
            }
        } else
        {
            ReturnCardOnPlace();
        }
    }

    void OnRestore()
    {
        (Singleton<GUIController>.Instance.GetMenu(AbstractMenu.MenuListID.MAIN) as MainMenu).ToMainMenuWithKids();
    }

    /// <summary>
    /// Does nothing if no card has been tapped. It cancels pending Invokes, including the reward
    /// pop-up and unlock loops, shows the main menu and zooms the card out. An available card gets
    /// its larger scale and a small tilt.
    /// </summary>
    public void ReturnCardOnPlace()
    {
        if (tapedCard == null)
            return;

        CancelInvoke();
        AbstractMenu.ShowMenu(AbstractMenu.MenuListID.MAIN);
        tapedCard.RunZoomOutOfMe();

        bool isSceneAwoilable = Singleton<PlayerInfo>.Instance.IsSceneAwailable(tapedCard.levelID);
        if (isSceneAwoilable)
        {
            tapedCard.finalScale = new Vector3(scale * 1.05f, scale * 1.05f, scale * 1.05f);
            tapedCard.finalRotate = Quaternion.Euler(0f, 0f, Random.Range(-5f, 5f));
        }

        isZoomingIn = false;
        isPuzzleEnter = false;
        // Taps stay blocked until SetCanPressNextCard runs after timeToUnlockNextPress seconds.
        canPressNextCard = false;
        Invoke("SetCanPressNextCard", timeToUnlockNextPress);

        Invoke("ShowFreePuzzle", 1.5f);

    }

    void ShowFreePuzzle()
    {
        if (freeCard != null)
        {
            freeCard.freeBtn.SetButtonVisible(true);
        }
    }

    [SerializeField]
    float timeToUnlockNextPress = 1.5f;

    void SetCanPressNextCard()
    {
        canPressNextCard = true;
    }

    /// <summary>
    /// Seconds the rewarded ad has been on screen; a click after 2 s force-closes it and returns
    /// the card.
    /// </summary>
    float time = 0f;

    void Update()
    {
        if (Singleton<CommercialController>.Instance.isAppODealOnScreen)
        {
            time += Time.deltaTime;
            if (time>2.0f && Input.GetMouseButtonDown(0))
            {
                Singleton<CommercialController>.Instance.ForceRewardedClose();
                ReturnCardOnPlace();
            }
        } else
        {
            time = 0f;
        }

        if (isZoomingIn)
        {
            zoomingTime += Time.deltaTime;

            // Each frame after the first second, alpha moves 5% of the way toward 0.85.
            if (zoomingTime > 1f)
            {
                Color newColor = blackPlane.material.color;
                newColor.a = Mathf.Lerp(newColor.a, 0.85f, 0.05f);
                blackPlane.material.color = newColor;
            }
        }
        else if (blackPlane.gameObject.activeSelf)
        {
            Color newColor = blackPlane.material.color;
            // When not zoomed, alpha moves 15% toward 0 each frame (for example, 0.85 becomes
            // 0.7225), and the plane is deactivated at 0.01 or below.
            newColor.a = Mathf.Lerp(newColor.a, 0f, 0.15f);
            if (newColor.a <= 0.01f)
                blackPlane.gameObject.SetActive(false);
            blackPlane.material.color = newColor;
        }
    }

    #endregion


    /// <summary>
    /// False until Start has built the cards; it guards the layout part of OnEnable.
    /// </summary>
    bool isEnable = false;


    /// <summary>
    /// Resets input and the parent-unlock flag on every enable. When cards exist, it also rebuilds
    /// the free card if needed and lays out all cards again with their fly-in animation.
    /// </summary>
    void OnEnable()
    {
        canPressNextCard = true;
        Singleton<PlayerInfo>.Instance.isParentUnlocked = false;

        isChildProtectPassed = false;
        if (!isEnable)
            return;
        CancelInvoke();
        isZoomingIn = false;
        // Twice the absolute scene position of the screen origin gives the full visible width and
        // height.
        Vector2 realScreenSize = 2f * touchLocalController.GetScreenToSceneCoord(new Vector3(0f, 0f, 0f));
        realScreenSize = new Vector2(Mathf.Abs(realScreenSize.x), Mathf.Abs(realScreenSize.y));

        float rotateRandimz = 2f;
        float randomz = 2f;
        Vector2 cardSize = new Vector2(17.5f, 18f);

        float top = 20f - 1f;

        // Because && binds tighter than ||, a rebuild happens if the old free level has
        // AwailableSceneState 1, or if freeLevel has changed, or if FreeTimeCheck returns true.
        if (lastFreePuzzle != -1 && Singleton<PlayerInfo>.Instance.AwailableSceneState(lastFreePuzzle) == 1 || (int)lastFreePuzzle != (int)Singleton<PlayerInfo>.Instance.freeLevel 

            || Singleton<GameController>.Instance.FreeTimeCheck())
        {
            int lastFreeCard = -1;
            int newFreeCard = -1;

            for (int i=0; i<cards.Length; ++i)
            {
                if (cards[i].levelID == lastFreePuzzle)
                {
                        lastFreeCard = i;
                }

                if ((int)cards[i].levelID == (int)Singleton<PlayerInfo>.Instance.freeLevel)
                {
                        newFreeCard = i;
                }
             }

            // The old free card is rebuilt first, then the new one. The card whose level equals
            // freeLevel becomes the free prefab and sets freeCard and lastFreePuzzle again.
            int[] levels = { lastFreePuzzle, (int)Singleton<PlayerInfo>.Instance.freeLevel };
            int[] cardsIDs = { lastFreeCard, newFreeCard };

            freeCard = null;
            lastFreePuzzle = -1;

            for (int j=0; j<levels.Length; ++j)
            {
                int level = levels[j];
                int cardIdx = cardsIDs[j];

                Debug.Log("cards[i].gameObject = " + cardIdx);

                // Skips levels with no card, such as a lastFreePuzzle of -1.
                if (cardIdx == -1)
                    continue;

                Destroy(cards[cardIdx].gameObject);

                if (level == (int)Singleton<PlayerInfo>.Instance.freeLevel)
                {
                    cards[cardIdx] = Instantiate(CardFreePrefab);

                    freeCard = cards[cardIdx];

                    lastFreePuzzle = (int)Singleton<PlayerInfo>.Instance.freeLevel;
                }
                else
                    cards[cardIdx] = Instantiate(CardPrefab);
                cards[cardIdx].levelID = level;


                cards[cardIdx].transform.SetParent(transform, false);

                // Uses the indexer so it overwrites the destroyed card's entry.
                cardsByID[cards[cardIdx].levelID] = cards[cardIdx];

                if (!Singleton<PlayerInfo>.Instance.IsSceneAwailable(cards[cardIdx].levelID))
                {
                    int gridSize = Mathf.RoundToInt(Mathf.Sqrt(Singleton<GameController>.Instance.GetAnimalPuzzlesCount(cards[cardIdx].levelID)));

                    cards[cardIdx].puzzleMenuHolder.puzzleLevelID = cards[cardIdx].levelID;
                    cards[cardIdx].puzzleMenuHolder.BuildPuzzle(new Vector2(gridSize, gridSize), 0, -1f);
                    cards[cardIdx].puzzleMenuHolder.touchLocalController = touchLocalController;
                    cards[cardIdx].puzzleMenuHolder.transform.localScale = new Vector3(1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.x, 1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.y, 1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.y);
                    cards[cardIdx].SetMesh(true);
                }
                else
                {
                    cards[cardIdx].SetMesh();
                }
            }
        }

        if (freeCard != null)
            freeCard.freeBtn.EnableCheck();

        // Rows hold 4 cards. When 4 or fewer cards remain at the start of a row, that last row is
        // centred on its own count. For example, 10 cards give rows of 4, 4 and 2: full rows sit
        // at x = -26.25, -8.75, 8.75, 26.25 and the last at -8.75, 8.75, with y = 19 - 18 * row.
        int cardOnRaw = 4;

        int rawCounter = 0;
        int cardCounter = 0;

        int cardsOnLastRow = 0;
        for (int i=0; i<cards.Length; ++i) {
            if (cardCounter >= cardOnRaw)
            {
                cardOnRaw = 4;
                cardCounter = 0;
                rawCounter++;
                if (cards.Length - i <= cardOnRaw)
                {
                    cardsOnLastRow = (cards.Length - i);
                }
            }

            bool isSceneAwoilable = Singleton<PlayerInfo>.Instance.IsSceneAwailable(cards[i].levelID);

            float left = (cardsOnLastRow == 0) ? ((-(cardOnRaw-1) * cardSize.x) / 2f) : ((-(cardsOnLastRow-1) * cardSize.x) / 2f);
            cards[i].transform.position = new Vector3(left + cardSize.x * cardCounter, top - cardSize.y * rawCounter, 0f);
            cards[i].transform.localScale = isSceneAwoilable ? new Vector3(scale* 1.05f, scale * 1.05f, scale * 1.05f) : new Vector3(scale * 0.93f, scale * 0.93f, scale * 0.93f);
            cards[i].puzzleMenuHolder.transform.localScale = new Vector3(1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.x, 1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.y, 1f / Singleton<PuzzleLevel>.Instance.defaultGridSize.y);
            // Adds a jitter of up to ±0.3 units on each axis.
            cards[i].transform.position += new Vector3(rotateRandimz * Random.Range(-0.15f, 0.15f), randomz * Random.Range(-0.15f, 0.15f), 0f);
            // Available cards tilt by at most 5°, locked ones by 15 to 30° to either side.
            cards[i].transform.localRotation = Quaternion.Euler(0f, 0f, isSceneAwoilable ? Random.Range(-5f, 5f) : (Mathf.Sign(Random.Range(-1f, 1f))*Random.Range(15f, 30f)));

            // Each card flies in from (32, -27) starting at scale 10, with the book transform
            // passed along.
            cards[i].ShootMeFrom(new Vector3(32f, -27f, cards[i].transform.position.z), new Vector3(10f, 10f, 10f), book);
            cards[i].background.material.mainTexture = Singleton<GameController>.Instance.GetAnimalImage(cards[i].levelID);
            cards[i].SetMesh(!isSceneAwoilable);
            cardCounter++;
        }
    }


}
