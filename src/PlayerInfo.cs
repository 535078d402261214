/*
 * Keeps one player's progress and purchase state, loads it from player prefs and saves it back,
 * and schedules local notifications about upcoming free animals. The state covers per-animal scene
 * flags, per-animal puzzle piece flags, the free level and a few one-off flags. DeSerialize must
 * run first: it creates the scene and puzzle collections the rest of the class indexes, and it
 * sets the flag without which Serrialize writes nothing. A scene counts as available from its
 * stored flag, from puzzle completion or from being the free level, and BuyPuzzle unlocks pieces
 * in a spiral order it caches per level for the session. The free-animal schedule lives in
 * nextFree and its string form: BuildNotification fills it, RemoveLateKey prunes it by time, and
 * SendNotification turns it into notifications on focus, pause and quit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
public class PlayerInfo : Singleton<PlayerInfo>
{
    public IntEnc lvl = IntEnc.IntEncZero;
    public IntEnc nextLvl = IntEnc.IntEncZero;
    public IntEnc lastLvl = IntEnc.IntEncZero;
    public IntEnc score = IntEnc.IntEncZero;
    public IntEnc coins = IntEnc.IntEncZero;
    public IntEnc totalCoins = IntEnc.IntEncZero;
    public IntEnc bestScore = IntEnc.IntEncZero;
    public IntEnc freeLevel = IntEnc.IntEncZero;
    public IntEnc firstLockedTapped = IntEnc.IntEncZero;

    public IntEnc canSharePuzzle = IntEnc.IntEncZero;
    public IntEnc canRatePuzzle = IntEnc.IntEncZero;
    public IntEnc canLikePuzzle = IntEnc.IntEncZero;

    private bool startSession = false;
    private bool isDeserialize = false;
    /// <summary>
    /// Maps a millisecond offset to the animal index scheduled at that time; the sorted order makes
    /// notifications go out in time order, and a duplicate offset makes Add throw.
    /// </summary>
    public SortedDictionary<int, int> nextFree = new SortedDictionary<int, int>();
    public int debugDtartLevel = 0;
    public bool isIdleInterapted = true;
    /// <summary>
    /// Set to 1 once the full game is bought; DeSerialize loads -1 when nothing is stored, and
    /// SendNotification schedules level messages only while it is -1, so while it is still 0 before
    /// loading, none go out.
    /// </summary>
    private IntEnc isFullBuy = IntEnc.IntEncZero;

    /// <summary>
    /// Reference time for the free-period schedule; it stays null until AfterInitInstance or the
    /// setter runs, and the getter reads it without a null check.
    /// </summary>
    private MyTimeDate _prevTime = null;
    public DateTime prevTime
    {
        get
        {
            return _prevTime.timeDate;
        }
        protected set
        {
            if (_prevTime == null)
            {
                _prevTime = new MyTimeDate();
            }
            // Rebuilds the value from its parts, which drops fractions of a second and leaves the
            // kind Unspecified.
            _prevTime.timeDate = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
        }
        
    }

    private class MyTimeDate {
        public DateTime timeDate;
    }
    

    /// <summary>
    /// Text form of nextFree as "offset-animal," pairs, stored under the FreeList pref.
    /// </summary>
    private string freeanimsStr = null;

    /// <summary>
    /// One flag per animal, 1 available and 0 locked; it is created by DeSerialize, so scene
    /// queries before that throw on null.
    /// </summary>
    private IntEnc[] awailableSceneState;

    //жертвы и слои их паззлов 1 жертва содержит несколько слоев
    //slice, id в родительском массиве 
    protected Dictionary<int, List<IntEnc>> pickedPuzzlesForLevel = new Dictionary<int, List<IntEnc>>();



    public bool isForceOrdered = false;

    public float TapFreezeDuration = 1;

    protected int _arrowBtnID = 0;
    /// <summary>
    /// Per level, the remaining cells of the spiral order built by BuyPuzzle; it is kept only in
    /// memory, so the first BuyPuzzle call of each run builds it again.
    /// </summary>
    protected Dictionary<int, LinkedList<Vector2>> puzzleChain = new Dictionary<int, LinkedList<Vector2>>();

    #region BackArrow
    public Sprite arrowBtn { get; protected set; }

    public int arrowBtnID
    {
        get
        {
            return _arrowBtnID;
        }
        set
        {
            _arrowBtnID = value;
            // The setter also swaps the sprite, so every id, including the one DeSerialize loads,
            // must be a valid index into backArrows.
            arrowBtn = backArrows[_arrowBtnID];
        }
    }
    [SerializeField]
    private Sprite[] backArrows;
    #endregion 

    #region Цены покупок
    public decimal levelPrice = 0.99m;

    //цена на полную игру
    public decimal fullGamePrice = 3.99m; 

    #endregion

    #region ParentsPcInput
    public bool _isParentUnlocked = false;
    #endregion

    //block pause on main menu
    internal bool isPauseLocked = false;
    public bool isParentUnlocked
    {
        get
        {
            return getPP();
        }
        set
        {
            _isParentUnlocked = value;
        }
    }
    /// <summary>
    /// Restores the period start from FreeGameTime, a file-time tick count written by Serrialize,
    /// or starts the period now on first run; Int64.Parse throws if the stored text is not a
    /// number.
    /// </summary>
    public override void AfterInitInstance()
    {
        if (_prevTime == null)
        {
            string prevTimeStr = SPlayerPrefs.GetString("FreeGameTime", string.Empty);
            if (prevTimeStr != string.Empty)
            {
                prevTime = DateTime.FromFileTime(Int64.Parse(prevTimeStr));
            }
            else
            {
                DateTime nowTime = DateTime.Now;
                prevTime = nowTime;
            }
        }
        firstLockedTapped = IntEnc.DeSerializeFromStr("firstLockedTapped", -1);
    }
    void Awake()
    {
        InitInstance();
    }

    void Start()
    {
    }

    private bool getPP()
    {
        return _isParentUnlocked;
    }

    #region Puzzle
    /// <summary>
    /// Throws KeyNotFoundException if the level has no list yet; the other puzzle queries below
    /// behave the same.
    /// </summary>
    public int PuzzlesForLevel(int lvlID)
    {
        return pickedPuzzlesForLevel[lvlID].Count;
    }

    /// <summary>
    /// A level counts as open when none of its piece flags is 0, so a level with an empty list is
    /// open.
    /// </summary>
    public bool IsAnimalLevelOpen(int lvlID) {
        List<IntEnc> puzzlesForLevel = pickedPuzzlesForLevel[lvlID];
        foreach (IntEnc st in puzzlesForLevel)
        {
            if (st == 0)
                return false;
        }
        return true;
    }

    public bool IsPuzzleUnlocked(int lvlID, int puzzleID)
    {
        return pickedPuzzlesForLevel[lvlID][puzzleID]>=1;
    }

    /// <summary>
    /// Summing the flags gives the number of unlocked pieces as long as each flag is 0 or 1.
    /// </summary>
    public int UnlockedPuzzlesCount(int lvlID)
    {
        List<IntEnc> puzzlesforLevel = pickedPuzzlesForLevel[lvlID];
        int count = 0;
        foreach (IntEnc st in puzzlesforLevel) {
            count += (int)st;
        }
        return count;
    }

    /// <summary>
    /// Persists through Serrialize, which writes nothing until DeSerialize has run.
    /// </summary>
    public void UnlockAllPuzzles(int lvlID)
    {
        for (int i = 0; i < pickedPuzzlesForLevel[lvlID].Count; i++) {
            pickedPuzzlesForLevel[lvlID][i] = 1;
        }
        Serrialize();
    }

    /// <summary>
    /// Replaces the level's list with count locked flags without saving and without touching any
    /// cached chain in puzzleChain.
    /// </summary>
    public void SetPuzzleForLevel(int lvlID, int count) {
        List<IntEnc> puzzles = new List<IntEnc>(count);
        for (int i = 0; i < count; i++) {
            puzzles.Add(0);
        }
        pickedPuzzlesForLevel[lvlID] = puzzles;
    }


    /// <summary>
    /// Unlocks the next piece of a level in spiral order from the centre and returns whether a
    /// piece was newly unlocked; it does not save.
    /// </summary>
    public bool BuyPuzzle(int lvlID) {
        List<IntEnc> puzzles = pickedPuzzlesForLevel[lvlID];
        // Pieces form a square grid of side sqrtMax, with flat index i * sqrtMax + j; for example,
        // 9 pieces give a 3 by 3 grid.
        int sqrtMax = Mathf.RoundToInt(Mathf.Sqrt(GameController.Instance.GetAnimalPuzzlesCount(lvlID)));
        
        LinkedList<Vector2> chain = null;
        //если уже создавали поток
        if (puzzleChain.TryGetValue(lvlID, out chain)) {
            if (chain.Count > 0)
            {
                Vector2 chainNext = chain.First.Value;
                chain.RemoveFirst();

                return unlockPuzzle(ref puzzles, sqrtMax, (int)chainNext.x, (int)chainNext.y);
            }
            //закончились - уже все открыто
            return false;
        }

        chain = new LinkedList<Vector2>();

        //считаем индексы спирали
        int maxDist = (int)Mathf.Ceil(sqrtMax / 2f-1);
        int distI = 0; int distJ = 0;
        int startI = maxDist;
        int i = startI, j = maxDist;
        chain.AddLast(new Vector2(i,j));
        i++; distI += 2;
        // Each pass walks a ring distI wide along rising j, falling i, falling j and rising i,
        // then widens it by 2. For sqrtMax 3 the chain is
        // (1,1),(2,1),(2,2),(1,2),(0,2),(0,1),(0,0),(1,0),(2,0), and i ends at 3, which stops the
        // loop.
        for (;i < sqrtMax && i >= 0; ) {
            //вверх
            int tmpJ = j;
            for (; j < tmpJ + distI; j++)
            {
                chain.AddLast(new Vector2(i,j));
            }
            j--;
            //влево
            i--;
            int tmpI = i;
            for (; i > tmpI - distI + 1; i--)
            {
                chain.AddLast(new Vector2(i,j));
            }
            if (i < 0) break;
            chain.AddLast(new Vector2(i, j));
            //вниз
            j--;
            tmpJ = j;
            for (; j > tmpJ - distI; j--)
            {
                chain.AddLast(new Vector2(i,j));
            }
            //вправо
            i++;j++;
            tmpI = i;
            for (; i < tmpI + distI; i++)
            {
                chain.AddLast(new Vector2(i,j));
            }
            distI += 2;
        }

        //Отрезаем всех кто уже открыт
        while (true)
        {
            // Drops leading cells whose pieces are already unlocked, so the first pop gives a
            // locked piece; the chain may end up empty.
            int ind = (int)chain.First.Value.x;
            ind = ind * sqrtMax + (int)chain.First.Value.y;
            if (puzzles[ind] == 1)
            {
                chain.RemoveFirst();
            }
            else
            {
                break;
            }
            if (chain.Count == 0)
                break;
        }
        puzzleChain.Add(lvlID, chain);

        // This call takes the cached-chain branch, so the recursion goes only one level deep.
        return BuyPuzzle(lvlID);
    }

    /// <summary>
    /// Returns false without a change when the piece is already 1; because BuyPuzzle has already
    /// popped the cell, such a call unlocks nothing.
    /// </summary>
    private bool unlockPuzzle(ref List<IntEnc> puzzles, int dim, int i, int j) {
        int ind = i * dim + j;
        if (puzzles[ind] == 1)
        {
            return false;
        }
        else
        {
            puzzles[ind] = 1;
            return true;
        }
    }

    #endregion

    /// <summary>
    /// After this runs, SendNotification stops scheduling level messages, because isFullBuy is no
    /// longer -1.
    /// </summary>
    public void BuyFullGame()
    {
        for (int i = 0; i < awailableSceneState.Length; i++)
        {
            awailableSceneState[i] = 1;
        }
        freeLevel = -1;
        isFullBuy = 1;
        Serrialize();
    }

    /// <summary>
    /// Loads once per instance; later calls do nothing.
    /// </summary>
    public void DeSerialize()
    {
        if (!isDeserialize)
        {
            try
            {
                freeanimsStr = SPlayerPrefs.GetString("FreeList", string.Empty);
                Debug.Log("freeanims : " + freeanimsStr);
                // Any parse or duplicate-key error ends the loop inside the try, and pairs added
                // before the error are kept.
                string[] freeArr = freeanimsStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                int prevDey = 0;
                foreach (string st in freeArr)
                {
                    string[] freeKeyOb = st.Split('-');
                    nextFree.Add(int.Parse(freeKeyOb[0]) + prevDey, int.Parse(freeKeyOb[1]));
                }
            }
            catch (Exception)
            {

            }
            MyAnalytics.DeSerialize();
            isDeserialize = true;
            lvl = IntEnc.DeSerializeFromStr("lvl", 0);
            awailableSceneState = new IntEnc[Singleton<GameController>.Instance.GetAnimalCount()];
            for (int i = 0; i < awailableSceneState.Length; i++)
            {
                awailableSceneState[i] = IntEnc.DeSerializeFromStr(Singleton<GameController>.Instance.GetAnimalName(i), 0);
                // A stored 0 and a missing key read the same, so both fall back to the animal's
                // default: locked gives 0, otherwise 1.
                if (awailableSceneState[i] == 0)
                {
                    awailableSceneState[i] = Singleton<GameController>.Instance.GetAnimalDefaultLockState(i) ? 0 : 1;
                }
                List<IntEnc> puzzlesSliced = new List<IntEnc>();
                for (int j = 0; j < Singleton<GameController>.Instance.GetAnimalPuzzlesCount(i); j++)
                {
                    IntEnc pz = IntEnc.DeSerializeFromStr("Puzz_i" + i + "j" + j, 0);
                    puzzlesSliced.Add(pz);
                }
                // Add throws if a list for i already exists, for example after SetPuzzleForLevel.
                pickedPuzzlesForLevel.Add(i, puzzlesSliced);
            }
            // These two use plain PlayerPrefs, unlike the IntEnc and SPlayerPrefs values.
            isPauseLocked = PlayerPrefs.GetInt("isPauseLocked", 0) == 1;
            arrowBtnID = PlayerPrefs.GetInt("arrowBtnID", 0);
            freeLevel = IntEnc.DeSerializeFromStr("freeLevel", -1);
            firstLockedTapped = IntEnc.DeSerializeFromStr("firstLockedTapped", -1);

            canSharePuzzle = IntEnc.DeSerializeFromStr("canSharePuzzle", -1);
            canRatePuzzle = IntEnc.DeSerializeFromStr("canRatePuzzle", -1);
            canLikePuzzle = IntEnc.DeSerializeFromStr("canLikePuzzle", -1);

            // A missing key gives -1, the not-bought value SendNotification checks; a stored 1
            // marks every scene available.
            isFullBuy = IntEnc.DeSerializeFromStr("isFullBuy", -1);
            if (isFullBuy == 1)
            {
                for (int i = 0; i < awailableSceneState.Length; i++)
                {
                    awailableSceneState[i] = 1;
                }
            }
            BuildNotification();
        }
    }

    /// <summary>
    /// Writes only after DeSerialize, so defaults never overwrite saved data; the puzzle loop bound
    /// comes from GameController, so each list needs at least that many entries.
    /// </summary>
    public void Serrialize()
    {
        if (isDeserialize)
        {

            MyAnalytics.Serialize();
            lvl.SerializeStr("lvl");
            for (int i = 0; i < awailableSceneState.Length; i++)
            {
                awailableSceneState[i].SerializeStr(Singleton<GameController>.Instance.GetAnimalName(i));
                List<IntEnc> psl = pickedPuzzlesForLevel[i];
                for (int j = 0; j < Singleton<GameController>.Instance.GetAnimalPuzzlesCount(i); j++)
                {
                    psl[j].SerializeStr("Puzz_i" + i + "j" + j);
                }
            }
            PlayerPrefs.SetInt("isPauseLocked", isPauseLocked ? 1 : 0);
            PlayerPrefs.SetInt("arrowBtnID", arrowBtnID);
            freeLevel.SerializeStr("freeLevel");
            firstLockedTapped.SerializeStr("firstLockedTapped");
            // Stored as file-time ticks, the format AfterInitInstance parses.
            SPlayerPrefs.SetString("FreeGameTime", string.Empty + prevTime.ToFileTime());

            canSharePuzzle.SerializeStr("canSharePuzzle");
            canRatePuzzle.SerializeStr("canRatePuzzle");
            canLikePuzzle.SerializeStr("canLikePuzzle");

            isFullBuy.SerializeStr("isFullBuy");

            SPlayerPrefs.SetString("FreeList", freeanimsStr);
            PlayerPrefs.Save();
        }

    }

    //билдит ключи для отоброжения
    public bool BuildNotification(bool rewrite = false)
    {
        // With rewrite true the schedule is always rebuilt; otherwise a rebuild happens only when
        // no future entry remains, and the return value tells whether it rebuilt.
        if (rewrite)
        {
            nextFree.Clear();
        }
        RemoveLateKey();

        if (nextFree.Count > 0)
        {
            return false;
        }


        TimeSpan freeTime = Singleton<GameController>.Instance.freePeriod;
        DateTime nextTime = prevTime.AddDays(freeTime.TotalDays);
        TimeSpan tm = nextTime - DateTime.Now;

        // Milliseconds left until prevTime plus one period; the value is negative once that time
        // has passed, and as an int it holds about 24.8 days at most. For example, 3 hours left
        // with a 1-day period gives 10,800,000, then steps of 86,400,000.
        int prevDey = (int)tm.TotalMilliseconds;
        nextFree.Clear();
        freeanimsStr = string.Empty;
        int oldInd = -1;
        for (int i = 0; i < 7; i++)
        {
            // The int Random.Range excludes its upper bound, so the start runs from 0 to count
            // minus 2; the probe below can still reach the last index.
            int ind = UnityEngine.Random.Range(0, Singleton<GameController>.Instance.GetAnimalCount()-1);
            int count = 0;
            // Steps forward with wraparound past the previous pick and any available scene; a full
            // lap with no match gives -1, and the schedule ends with fewer than seven entries.
            while (ind == oldInd || Singleton<PlayerInfo>.Instance.IsSceneAwailable(ind))
            {
                ind = (ind + 1) % Singleton<GameController>.Instance.GetAnimalCount();
                if (++count >= Singleton<GameController>.Instance.GetAnimalCount())
                {
                    ind = -1;
                    break;
                }
            }
            if (ind == -1)
            {
                break;
            }
            int value = ind;
            // Only the previous pick is excluded, so an animal can recur further down the list.
            nextFree.Add(prevDey, value);

            prevDey += (int)freeTime.TotalMilliseconds;
            oldInd = ind;
            // The string records the offset after the step is added, so its offsets run one period
            // ahead of the dictionary keys.
            freeanimsStr += prevDey + "-" + value + ",";
        }
        Debug.Log("freeanims : " + freeanimsStr);
        SPlayerPrefs.SetString("FreeList", freeanimsStr);

        SendNotification();
        return true;
    }

    /// <summary>
    /// Replaces the scheduled messages with one per nextFree entry in offset order plus a closing
    /// default one; once isFullBuy is no longer -1, only the clear happens.
    /// </summary>
    private void SendNotification()
    {


        // Runs on every focus, pause and quit, so the existing notifications are cleared before
        // the set is built again.
        Singleton<Notification>.Instance.ClearNotification();
        RemoveLateKey();
        TimeSpan freeTime = Singleton<GameController>.Instance.freePeriod;
        DateTime nextTime = prevTime.AddDays(freeTime.TotalDays);
        TimeSpan tm = nextTime - DateTime.Now;

        int prevDey = (int)tm.TotalMilliseconds;

        string bodyStr = Singleton<LocalizationController>.Instance.GetStr("SHARE_GAME_HEADER");
        string headStr = Singleton<LocalizationController>.Instance.GetStr("NOTIFY_LVL_HEADER");

        int ind = 0;
        if (isFullBuy == -1) {
            foreach (KeyValuePair<int, int> key in nextFree)
            {
                string notifyKey = "NOTIFY_LVL_" + (key.Value + 1);
                string notifyBody = Singleton<LocalizationController>.Instance.GetStr(notifyKey);
                // A lookup that returns its own key counts as missing text and becomes the default
                // message; found text gets the level header in front. For example, animal index 4
                // looks up NOTIFY_LVL_5.
                if (notifyBody == notifyKey)
                {
                    notifyBody = Singleton<LocalizationController>.Instance.GetStr("NOTIFY_LVL_DEFAULT");
                }
                else
                {
                    notifyBody = headStr + notifyBody;
                }
                // Each message fires one minute after a running offset, which starts at the time
                // left in the period and grows by one period per entry; ids count up from 0.
                Singleton<Notification>.Instance.BuildLocalNotification(bodyStr, bodyStr, notifyBody, prevDey + 60000, ind++);
                prevDey += (int)freeTime.TotalMilliseconds;
            }
            // The closing message comes 7 seconds after the offset past the last entry, with an id
            // one above the entry count.
            Singleton<Notification>.Instance.BuildLocalNotification(bodyStr, bodyStr, Singleton<LocalizationController>.Instance.GetStr("NOTIFY_LVL_DEFAULT"), prevDey + 7000, ind + 1);
        }

    }

    /// <summary>
    /// Drops entries whose time, the period end plus the key in milliseconds, has passed,
    /// collecting the keys first because the dictionary cannot change while it is enumerated, then
    /// rewrites FreeList.
    /// </summary>
    private void RemoveLateKey()
    {
        List<int> delList = new List<int>();
        DateTime nowTime = DateTime.Now;
        TimeSpan freeTime = Singleton<GameController>.Instance.freePeriod;
        DateTime nextTime = prevTime.AddDays(freeTime.TotalDays);
        foreach (KeyValuePair<int, int> key in nextFree)
        {
            if (nowTime > nextTime.AddMilliseconds(key.Key))
            {
                delList.Add(key.Key);
            }
        }
        foreach (int key in delList)
        {
            nextFree.Remove(key);
        }

        delList.Clear();
        freeanimsStr = string.Empty;
        foreach (KeyValuePair<int, int> key in nextFree)
        {
            freeanimsStr += key.Key + "-" + key.Value + ",";
        }
        Debug.Log("freeanims : " + freeanimsStr);
        SPlayerPrefs.SetString("FreeList", freeanimsStr);
    }

    public void SetPrevTime(DateTime nextTime)
    {
        prevTime = nextTime;
    }

    void OnApplicationFocus(bool isFocus)
    {
        SendNotification();
        if (nextFree.Count == 0)
        {
            BuildNotification(false);
        }
        
    }

    /// <summary>
    /// Saves only when pausing; rescheduling also runs on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Serrialize();
        }
        SendNotification();
        if (nextFree.Count == 0)
        {
            BuildNotification(false);
        }
    }

    void OnApplicationQuit()
    {
        // With the schedule empty, SendNotification queues only the closing message, and
        // BuildNotification then picks a fresh set and sends again.
        nextFree.Clear();
        SendNotification();
        if (nextFree.Count == 0)
        {
            BuildNotification(false);
        }

        Debug.Log("prevTime=" + prevTime.ToShortDateString() + " : " + prevTime.Hour + " : " + prevTime.Minute + " : " + prevTime.Second);
        Serrialize();
    }


    /// <summary>
    /// A locked scene still counts as available when all its pieces are unlocked or it is the free
    /// level, and the flag is not written back. For example, state 0 with every piece 1 gives true.
    /// </summary>
    public bool IsSceneAwailable(int sceneID)
    {
        int done = awailableSceneState[sceneID];
        if (done == 0)
        {
            if (IsAnimalLevelOpen(sceneID) || sceneID == freeLevel)
            {
                done = 1;
            }
        }
        return done == 1;
    }

    public int AwailableSceneState(int sceneID)
    {
        return awailableSceneState[sceneID];
    }

    /// <summary>
    /// The flag is saved under the animal's name, and Serrialize then saves it again with
    /// everything else.
    /// </summary>
    public void UnlockScene(int sceneID)
    {
        if (freeLevel == sceneID)
        {
            freeLevel = -1;
        }
        awailableSceneState[sceneID] = 1;
        awailableSceneState[sceneID].SerializeStr(Singleton<GameController>.Instance.GetAnimalName(sceneID));
        Serrialize();
    }

    #region analitics

    public int TotalScenesCount()
    {
        return awailableSceneState.Length;
    }

    /// <summary>
    /// Counts scenes whose flag is 1, given 0 or 1 flags; free levels and completed puzzles are not
    /// included.
    /// </summary>
    public int TotalUnlockedScenes() {
        int sum = 0;
        foreach (int val in awailableSceneState) {
            sum += val;
        }
        return sum;
    }

    #endregion

    void Update()
    {
        if (Singleton<GameController>.Instance.gameState == GameController.GameState.GAME_PLAY)
        {
        }

    }

    /// <summary>
    /// The session count rises once per started session, and notification permission is requested
    /// on every call once the cumulative count passes 1.
    /// </summary>
    public void GAStartSession()
    {
        if (!startSession)
        {
            MyAnalytics.AddSessionCount();
            startSession = true;
        }

        if (MyAnalytics.comulativesession > 1)
        {
            Singleton<Notification>.Instance.RequestForLocalNotify();
        }
    }

    /// <summary>
    /// Saves only if a session was started, then always marks it ended.
    /// </summary>
    public void GAEndSession()
    {

        if (startSession)
        {
            Serrialize();
            SPlayerPrefs.Save();
        }
        startSession = false;
    }

    public void GACardsMenuOpened()
    {
        MyAnalytics.AddMenuSessionCount();
    }

    /// <summary>
    /// Fills the shared attribute dictionary, which is never cleared here, so keys set by other
    /// methods, such as menuSession, go out with this event too.
    /// </summary>
    public void GAcardTapCount(MyAnalytics.AnalyticCardTapped cardTapped)
    {

        MyAnalytics.analitic_attributes["type"] = cardTapped.type.ToString();
        MyAnalytics.analitic_attributes["levelName"] = cardTapped.levelName;
        MyAnalytics.analitic_attributes["order"] = cardTapped.order.ToString();
        if (cardTapped.order <= 1)
        {
            // For order 0 or 1, a copy is sent under the event name plus "_First" before the
            // regular event.
            Dictionary<string, object> firstAttributes = new Dictionary<string, object>(MyAnalytics.analitic_attributes);
            MyAnalytics.SendCustomAtribute(cardTapped.GetTagEventName()+"_First", ref firstAttributes);
        }
        MyAnalytics.SendCustomAtribute(cardTapped.GetTagEventName(), ref MyAnalytics.analitic_attributes);
    }

    /// <summary>
    /// Same pattern as GAcardTapCount with two more attributes; isCompleted goes out as "T" or "F".
    /// </summary>
    public void GAunlocking(MyAnalytics.AnalyticUnlocking unlocking)
    {

        MyAnalytics.analitic_attributes["type"] = unlocking.type.ToString();
        MyAnalytics.analitic_attributes["levelName"] = unlocking.levelName;
        MyAnalytics.analitic_attributes["order"] = unlocking.order.ToString();
        MyAnalytics.analitic_attributes["menuSession"] = unlocking.menuSession.ToString();

        MyAnalytics.analitic_attributes["isCompleted"] = unlocking.isCompleted ? "T" : "F";
        if (unlocking.order <= 1)
        {
            Dictionary<string, object> firstAttributes = new Dictionary<string, object>(MyAnalytics.analitic_attributes);
            MyAnalytics.SendCustomAtribute(unlocking.GetTagEventName()+"_First", ref firstAttributes);
        }
        MyAnalytics.SendCustomAtribute(unlocking.GetTagEventName(), ref MyAnalytics.analitic_attributes);
    }

    /// <summary>
    /// Uses the same shared dictionary, so earlier keys such as levelName are sent with it.
    /// </summary>
    public void GMiniGameClick(MyAnalytics.MiniGameClick miniGameClick)
    {

        MyAnalytics.analitic_attributes["type"] = miniGameClick.type.ToString();
        MyAnalytics.analitic_attributes["session"] = miniGameClick.session.ToString();
        MyAnalytics.SendCustomAtribute(miniGameClick.GetTagEventName(), ref MyAnalytics.analitic_attributes);

    }
}
