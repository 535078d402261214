/*
 * Runs a picture-puzzle screen: one card shows a scene image, and taps on it buy its puzzle pieces
 * until the grid is complete. SellectCard builds the card, StartLevel splits it into a puzzleDimm
 * by puzzleDimm grid, and TouchCallback buys the piece nearest each tap. Once every piece is
 * bought, FinishPuzzle starts particle emission in Update and brings the menu back. PrevPuzzle and
 * NextPuzzle send the old card off one side and slide a fresh one in from the other, and Update
 * animates both through the cards dictionary. Timing relies on Invoke calls, and several methods
 * cancel all of them with CancelInvoke.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardsPuzzle : MonoBehaviour
{
    [SerializeField]
    private CardData CardPrefab = null;

    [SerializeField]
    private TouchLocalController touchLocalController = null;
    [SerializeField]
    private Camera menuCamera = null;

    private CardData tapedCard;

    [SerializeField]
    private Material basicCardPuzzleMat = null;
    [SerializeField]
    private ParticleSystem uncoverParticleSystemPrefab = null;
    [SerializeField]
    private Animation guiMenu = null;
    [SerializeField]
    private GameObject puzzlePlayBtn = null;

    [SerializeField]
    private Color blowColor;
    private bool isPuzzleCanTapped, isFinishPuzzle;
    private int sceneId, purchasedPuzzle;
    private bool emmitParticle;
    private float emmitTime;
    /// <summary>
    /// Animation target for a card that is sliding. side (-1, 0 or 1) times cardsSlideBorder gives
    /// the target x, h is the eased height, and isHide picks fade-out-and-destroy or fade-in.
    /// </summary>
    private class CardsRemoveData
    {
        public int side;
        public float h;
        public bool isHide;
        public CardsRemoveData(int side, float h, bool isHide = true)
        {
            this.side = side;
            this.h = h;
            this.isHide = isHide;
        }
    }
    /// <summary>
    /// Cards being animated by Update. trashCards collects the ones that are done, because entries
    /// can't be removed while the dictionary is being enumerated.
    /// </summary>
    Dictionary<CardData, CardsRemoveData> cards = new Dictionary<CardData, CardsRemoveData>();
    List<CardData> trashCards = new List<CardData>();

    [SerializeField]
    MyParticleSystem myParticleSystem = null;
    [SerializeField]
    ParticleSystem blowParticles = null;
    bool isAlreadyTapped;

    /// <summary>
    /// Short lock on taps: cleared after each purchase and set again 0.15 s later by
    /// ActivatePuzzle.
    /// </summary>
    private bool isPuzzleCanTapped2 = true;
    private float cardsSlideBorder = 30;

    private int puzzleDimm = 7;

    [SerializeField]
    private float timeToUnlockNextPress = 1.5f;

    private void Awake()
    {
        Vector3 topLeft = touchLocalController.GetTapOnPlane(new Vector2(Screen.width, Screen.height), new Vector3(0, 0, -1), transform.position.z);
        topLeft.x += 1;
        topLeft.y += 1;

        // Every touch start is routed to TouchCallback.
        this.touchLocalController.startTouchCallback = this.TouchCallback;
        myParticleSystem.blowParticle = blowParticles;
    }
    private void OnEnable()
    {
        guiMenu.Play("ShowUp");
        puzzlePlayBtn.gameObject.SetActive(true);
        this.CancelInvoke();
        // The modulo keeps sceneId in the range of scene indices even though NextPuzzle only ever
        // increments it.
        this.SellectCard(sceneId % PlayerInfo.Instance.TotalScenesCount());
    }
    private void TouchCallback(ref TapController.TouchData touchData, Vector2 pos)
    {
        // A tap that pops a floating particle does not also buy a piece.
        bool tapOnParticle = BlowUpParticle(touchLocalController);

        if (!tapOnParticle && this.tapedCard != null
            && isPuzzleCanTapped && isPuzzleCanTapped2
            && GUIController.Instance.eventSystem.enabled)
        {
            Vector3 tapPoint = touchLocalController.GetTapOnPlane(Input.mousePosition, new Vector3(0, 0, -1), tapedCard.transform.position.z);
            float distance;
            PuzzlePart res = tapedCard.puzzleMenuHolder.FindClosest(tapPoint, out distance);
            // After completion, taps farther than 20 units from any piece are ignored.
            if (isFinishPuzzle && distance > 20)
            {
                return;
            }
            if (res != null)
            {
                var buyed = res.wasBuyed;
                res.BuyMe();
                isPuzzleCanTapped2 = false;
                // wasBuyed is read before BuyMe so that re-tapping an owned piece doesn't count.
                // With puzzleDimm 3, the ninth new purchase schedules FinishPuzzle.
                if (!buyed) purchasedPuzzle++;
                if (purchasedPuzzle >= puzzleDimm * puzzleDimm && !buyed)
                {
                    this.Invoke("FinishPuzzle", 1.3f);
                }
                this.Invoke("ActivatePuzzle", 0.15f);
            }
        }
    }

    private void FinishPuzzle()
    {
        isFinishPuzzle = true;
        emmitParticle = true;
        tapedCard.DisableAllAction();
        tapedCard.cardBaseAnim.Play("PuzzleBuilded");
        this.Invoke("_showGUI", 10f);
    }

    private void _showGUI()
    {
        guiMenu.Play("ShowUp");
    }

    private void ActivatePuzzle()
    {
        isPuzzleCanTapped2 = true;
    }

    public void SellectCard(int sceneID)
    {
        isFinishPuzzle = false;
        // PrevPuzzle and NextPuzzle set tapedCard to null before calling here, so the outgoing
        // card survives and animates away.
        if (tapedCard != null) Destroy(tapedCard.gameObject);
        tapedCard = Instantiate(CardPrefab);
        tapedCard.transform.position = new Vector3(0, 0, 0);
        tapedCard.transform.SetParent(transform, false);
        tapedCard.levelID = sceneID;

        // Random.Range with int bounds excludes the maximum, so the grid is 2, 3 or 4 pieces per
        // side.
        puzzleDimm = UnityEngine.Random.Range(2, 5);
        tapedCard.puzzleMenuHolder.isGameOnly = true;
        tapedCard.puzzleMenuHolder.puzzleLevelID = tapedCard.levelID;
        tapedCard.SetMesh(false);

        tapedCard.background.material = basicCardPuzzleMat;
        Debug.Log("tapedCard.levelID : " + tapedCard.levelID);
        tapedCard.background.material.mainTexture = GameController.Instance.GetAnimalImage(tapedCard.levelID);
        tapedCard.puzzleMenuHolder.touchLocalController = touchLocalController;
        tapedCard.zoomInFactor = 0;
        tapedCard.transform.localScale = new Vector3(30, 30, 30);
        tapedCard.finalScale = tapedCard.transform.localScale;
        tapedCard.puzzleMenuHolder.BuildGamePuzzle();
        isPuzzleCanTapped2 = true;
    }
    private void Update()
    {
        float deltaStep = 9.0f * Time.deltaTime;
        float deltaStep2 = 1.8f * Time.deltaTime;

        foreach (KeyValuePair<CardData, CardsRemoveData> pair in cards)
        {
            var card = pair.Key;
            Vector3 pos = card.transform.position;
            // h eases toward -10 for hiding cards and toward 0 for incoming ones, and y follows h
            // at a slower rate.
            pair.Value.h = Mathf.Lerp(pair.Value.h, pair.Value.isHide ? -10 : 0, deltaStep);
            card.transform.position = new Vector3(Mathf.Lerp(pos.x, cardsSlideBorder * pair.Value.side, deltaStep), Mathf.Lerp(pos.y, pair.Value.h, deltaStep2), pos.z);
            if (pair.Value.isHide)
            {
                card.transform.localScale = Vector3.Lerp(card.transform.localScale, Vector3.zero, deltaStep2);
                card.background.material.color = new Color(1, 1, 1, Mathf.Lerp(card.background.material.color.a, 0, deltaStep));

                // A hiding card is destroyed once it is within 0.5 of its off-screen x. With side
                // -1 and border 30, that means x between -30.5 and -29.5.
                if (Mathf.Abs(pos.x - cardsSlideBorder * pair.Value.side) < 0.5f)
                {
                    trashCards.Add(card);
                }
            }
            else
            {
                card.background.material.color = new Color(1, 1, 1, Mathf.Lerp(card.background.material.color.a, 1, deltaStep));
                // An incoming card is only dropped from the dictionary, not destroyed, once it is
                // nearly opaque.
                if (card.background.material.color.a > 0.95f)
                {
                    trashCards.Add(card);
                }
            }
        }

        foreach (CardData card in trashCards)
        {
            if (cards[card].isHide)
            {
                Destroy(card.gameObject);
            }
            cards.Remove(card);
        }
        trashCards.Clear();

        if (emmitParticle)
        {
            emmitTime += Time.deltaTime;
            // When the accumulated time reaches emmitRate, a new rate is drawn from spawnPeriod
            // plus a random value in emmitRateRange, and one particle spawns at a random offset of
            // up to 15 x and 5 y from the system.
            if (emmitTime >= emmitRate)
            {
                emmitRate = myParticleSystem.spawnPeriod + Random.Range(emmitRateRange.x, emmitRateRange.y);

                emmitTime = emmitRate - emmitTime;
                myParticleSystem.SpawnParticle(myParticleSystem.transform.position + new Vector3(Random.Range(-15f, 15f), Random.Range(-5f, 5f), 0),
                    new Vector2(0, 35));
            }
        }
    }
    public void StartLevel()
    {
        // Starts the count again, so that TouchCallback's completion check matches the freshly
        // built puzzleDimm grid.
        purchasedPuzzle = 0;
        tapedCard.puzzleMenuHolder.BuildPuzzle(new Vector2(puzzleDimm, puzzleDimm), 3, 0.3f - 0.6f);
        // Every piece gets the uncover particle prefab.
        foreach (var pair in tapedCard.puzzleMenuHolder.puzzlePlacePos)
        {
            pair.Key.uncoverParticleSystemPrefab = uncoverParticleSystemPrefab;
        }
        tapedCard.background.enabled = false;
        tapedCard.puzzleMenuHolder.transform.localScale = new Vector3(0.33f, 0.33f, 0.33f);
        // Zooms in and opens taps 2 seconds later through PuzzleRewardPopUp.
        EndCardpress();
        tapedCard.zoomTo = new Vector3(0, 0, 2.6f);
        guiMenu.Play("HideUp");
        puzzlePlayBtn.gameObject.SetActive(false);
    }
    public void PrevPuzzle()
    {
        isFinishPuzzle = false;
        emmitParticle = false;
        puzzlePlayBtn.gameObject.SetActive(true);
        tapedCard.SetMesh(false);
        // Keeps the scene image while the card switches back to the plain puzzle material for its
        // exit animation.
        Texture texture = tapedCard.background.material.mainTexture;
        tapedCard.background.material = basicCardPuzzleMat;
        tapedCard.background.material.mainTexture = texture;
        // The old card leaves toward x = +30 while the new one enters from x = -30. NextPuzzle
        // mirrors this.
        cards[tapedCard] = new CardsRemoveData(1, 10, true);
        tapedCard = null;
        // Wraps backwards: with 5 scenes, sceneId 0 becomes 4.
        if (--sceneId < 0)
        {
            sceneId = PlayerInfo.Instance.TotalScenesCount()-1;
        }
        SellectCard(sceneId % PlayerInfo.Instance.TotalScenesCount());
        cards.Add(tapedCard, new CardsRemoveData(0, 10, false));
        tapedCard.transform.position = new Vector3(-cardsSlideBorder, -5, 0);
        // The new card starts fully transparent so that Update can fade it in.
        tapedCard.background.material.color = new Color(1, 1, 1, 0);
    }
    public void NextPuzzle()
    {
        isFinishPuzzle = false;
        emmitParticle = false;
        puzzlePlayBtn.gameObject.SetActive(true);
        tapedCard.SetMesh(false);
        Texture texture = tapedCard.background.material.mainTexture;
        tapedCard.background.material = basicCardPuzzleMat;
        tapedCard.background.material.mainTexture = texture;
        cards[tapedCard] = new CardsRemoveData(-1, 10, true);
        tapedCard = null;

        SellectCard(++sceneId % PlayerInfo.Instance.TotalScenesCount());
        cards.Add(tapedCard, new CardsRemoveData(0, 10, false));
        tapedCard.transform.position = new Vector3(cardsSlideBorder, -5, 0);
        tapedCard.background.material.color = new Color(1, 1, 1, 0);
    }
    private void EndCardpress()
    {
        // Cancels pending calls such as ActivatePuzzle or _showGUI, so a stale timer can't fire
        // during the zoom.
        this.CancelInvoke();

        tapedCard.RunZoomToMe();
        PopUpController.Instance.CloseAll();
        this.CancelInvoke();
        this.Invoke("PuzzleRewardPopUp", 2f);
    }

    private void PuzzleRewardPopUp()
    {
        GUIController.Instance.SetEventSystemActive(true);
        isPuzzleCanTapped = true;
    }
    public void ReturnCardOnPlace()
    {
        if (this.tapedCard == null)
        {
            return;
        }
        this.CancelInvoke();
        AbstractMenu.ShowMenu(AbstractMenu.MenuListID.MAIN);
        tapedCard.RunZoomOutOfMe();
        this.Invoke("SetCanPressNextCard", timeToUnlockNextPress);
    }

    [SerializeField]
    private Vector2 emmitRateRange = new Vector2();
    float emmitRate = 1.85f;
    /// <summary>
    /// Pops the first live particle within 5.95 units of the tap by zeroing its lifeTime. The
    /// isAlreadyTapped flag limits this to one check per frame and returns false for any later call
    /// in the same frame.
    /// </summary>
    public bool BlowUpParticle(TouchLocalController touchLocalController)
    {
        if (isAlreadyTapped)
        {
            return false;
        }
        isAlreadyTapped = true;
        bool ret = false;
        Vector2 position = touchLocalController.GetTapInSceneCoord();
        foreach (Particle particle in myParticleSystem.particles)
        {
            Vector2 particlePos = particle.transform.position;
            if (particle.lifeTime > 0)
            {
                if ((position - particlePos).magnitude < 5.95f)
                {
                    particle.lifeTime = 0;
                    ret = true;
                    break;
                }
            }
        }
        return ret;
    }
    void LateUpdate()
    {
        // Clears the per-frame guard so that BlowUpParticle can run again next frame.
        isAlreadyTapped = false;
    }
}
