/*
 * Moves a level card through fly-in, zoom-in and zoom-out motions, and swaps its mesh and
 * background material to match its lock state. ShootMeFrom puts the card at a start point. The
 * card follows a hooked transform until Shoot fires after a distance-based delay, then flies back
 * to the pose it had when ShootMeFrom was called. RunZoomToMe pulls the card toward the camera and
 * blows up its puzzle, while RunZoomOutOfMe and RunPurchase send it back in timed stages. Update
 * runs at most one motion mode per frame, and every timed step is chained with Invoke, so a
 * CancelInvoke in one step drops any step still pending from another.
 */
using UnityEngine;

public class CardData : MonoBehaviour
{
    public Renderer background;
    private bool isShoot;
    /// <summary>
    /// Target pose for the fly-in and the zoom-out; ShootMeFrom overwrites all three with the pose
    /// the card has when it is called, and Awake seeds finalScale.
    /// </summary>
    public Quaternion finalRotate;
    public Vector3 finalScale;
    Vector3 finalPos;
    /// <summary>
    /// While set and no zoom runs, Update keeps the card's x and y on this transform; Shoot and
    /// DisableAllAction clear it.
    /// </summary>
    Transform hooked;

    public Mesh baseMesh;
    /// <summary>
    /// Holds the combined mesh built by SetMesh from the puzzle parts under the card.
    /// </summary>
    public Mesh puzzleMesh;

    public PuzzleMenuHolder puzzleMenuHolder;
    
    public Animation cardBaseAnim;

    public bool IsUnlocked { get; protected set; }

    public FreePuzzleTimer freeBtn;

    public int levelID = -1;

    public Vector2 cardSize = new Vector2(1, 1);

    public ParticleSystem purchaseParticle;

    public Material openPuzzleMat;
    public Material closePuzzleMat;

    /// <summary>
    /// Background material captured in Awake; SetMesh restores it whenever the combined puzzle mesh
    /// is shown.
    /// </summary>
    private Material mainMaterial;

    /// <summary>
    /// Local z the card is pulled to when zooming in.
    /// </summary>
    private float zoomInZ = -20;
    public Vector3 zoomTo;
    private bool isZoomStart;
    private bool isZoomForceToEnd;
    /// <summary>
    /// Per-frame lerp weight at 60 fps; Update multiplies it by deltaTime*60 so the approach covers
    /// about the same share per second at other frame rates.
    /// </summary>
    public float zoomInFactor = 0.1f;

    void Awake()
    {
        baseMesh = GetComponent<MeshFilter>().mesh;

        mainMaterial = background.material;

        finalScale = transform.localScale;
    }

    void Start()
    {
        if (freeBtn != null)
            freeBtn.parentCardLevelID = levelID;
    }

    /// <summary>
    /// Extra per-axis lerp weight added without frame-time scaling: zoom-in adds 0.1 on z only,
    /// zoom-out adds 0.05 on every axis.
    /// </summary>
    Vector3 zoomAditionalLerp = new Vector3(0, 0, .1f);
    Quaternion zoomAngle = Quaternion.identity;

    /// <summary>
    /// The card's current pose becomes the destination, so the caller must have the card in its
    /// final layout pose before calling; the card then jumps to from with startScale and no
    /// rotation.
    /// </summary>
    public void ShootMeFrom(Vector3 from, Vector3 startScale, Transform hooked)
    {
        purchaseParticle.gameObject.SetActive(false);

        delay = Random.Range(0.1f, 0.4f);

        finalScale = transform.localScale;
        finalPos = transform.position;
        finalRotate = transform.rotation;

        transform.localScale = startScale;
        transform.position = from;
        transform.rotation = Quaternion.identity;

        isZoomStart = false;
        this.hooked = hooked;
        isShoot = false;

        puzzleMenuHolder.myAnim.Stop();

        float sqrDist = Vector3.SqrMagnitude(finalPos - from);

        // The delay shrinks with squared distance and reaches zero at 5062.5 (about 71 units). For
        // example, a card 50 units away (2500) waits 0.45 - 0.222 = 0.228 s, so farther cards
        // start sooner.
        delay = 0.45f - sqrDist * 0.00008888888f;
        if (delay < 0)
            delay = 0;

        // Until Shoot runs, isShoot is false, so Update either follows hooked or leaves the card
        // where it is.
        Invoke("Shoot", delay);

        puzzleMenuHolder.buildedPuzzleHolder.transform.localPosition = Vector3.zero;
        puzzleMenuHolder.buildedPuzzleHolder.transform.localRotation = Quaternion.identity;

    }

    /// <summary>
    /// Snaps x and y onto the hooked transform, keeping z, then releases it so Update switches to
    /// the fly-in branch.
    /// </summary>
    private void Shoot()
    {
        if (hooked != null)
        {
            transform.position = new Vector3(hooked.position.x, hooked.position.y, transform.position.z);
        }
        hooked = null;
        isShoot = true;
    }

    /// <summary>
    /// ZoomOutStart cancels pending invokes before MeshCheck is scheduled, so MeshCheck survives
    /// and fires at 0.9 s, after ZoomOutStart2 at 0.5 s.
    /// </summary>
    public void RunPurchase()
    {
        cardBaseAnim.Play("PuzzlePurchase");
        ZoomOutStart();
        Invoke("MeshCheck", 0.9f);
    }

    /// <summary>
    /// Builds the puzzle mesh first, then targets local (0, 0, -20). At 60 fps with factor 0.1, x
    /// and y cover 10% of the remaining distance per frame and z covers 20%.
    /// </summary>
    public void RunZoomToMe()
    {
        SetMesh(true, true);
        isZoomForceToEnd = false;

        zoomInFactor = 0.1f;
        zoomAditionalLerp = new Vector3(0, 0, .1f);
        zoomTo = new Vector3(0, 0, zoomInZ);
        isZoomStart = true;

        // Drops any pending Shoot, zoom-out step or MeshCheck so none can pull the card away
        // mid-zoom; the blow-up is scheduled afterwards.
        CancelInvoke();
        Invoke("PlayBlowAnim", .35f);

        transform.SetAsLastSibling();

        puzzleMenuHolder.myAnim.Play("PuzzleCentered");

        zoomAngle = Quaternion.identity;

        GUIController.Instance.SetEventSystemActive(false);
    }

    public void RunZoomOutOfMe()
    {
        // The puzzle is grouped first, and the card starts moving back 0.75 s later.
        puzzleMenuHolder.GroupUpPuzzle();

        Invoke("ZoomOutStart", 0.75f);
    }

    /// <summary>
    /// First zoom-out stage: x and y head for finalPos while z keeps its current value, with weight
    /// 0.03 + 0.05 = 0.08 per 60 fps frame, and rotation returns to finalRotate.
    /// </summary>
    private void ZoomOutStart()
    {
        zoomAngle = finalRotate;

        isZoomForceToEnd = false;

        zoomInFactor = 0.03f;
        zoomAditionalLerp = new Vector3(.05f, .05f, .05f);

        zoomTo = finalPos;
        zoomTo.z = transform.localPosition.z;
        isZoomStart = true;

        CancelInvoke();

        Invoke("ZoomOutStart2", 0.5f);
    }

    /// <summary>
    /// Second stage, 0.5 s later: the target gains finalPos.z, the weight rises to 0.15, and the
    /// holder transforms are reset.
    /// </summary>
    private void ZoomOutStart2()
    {
        puzzleMenuHolder.myAnim.Stop();

        zoomAditionalLerp = new Vector3(.05f, .05f, .05f);

        zoomTo = finalPos;

        zoomInFactor = 0.1f;

        puzzleMenuHolder.myAnim.transform.localPosition = Vector3.zero;
        puzzleMenuHolder.myAnim.transform.localRotation = Quaternion.identity;
        puzzleMenuHolder.myAnim.transform.localScale = Vector3.one;

        puzzleMenuHolder.buildedPuzzleHolder.transform.localPosition = Vector3.zero;
        puzzleMenuHolder.buildedPuzzleHolder.transform.localRotation = Quaternion.identity;

        // A level whose scene is not available gets the puzzle path of SetMesh; an available one
        // gets the open card.
        SetMesh(!PlayerInfo.Instance.IsSceneAwailable(levelID), true);
    }

    /// <summary>
    /// Last step of a purchase: resets the holder, restores scale, picks the mesh for the new
    /// availability and stops both zoom and fly-in motion.
    /// </summary>
    void MeshCheck()
    {
        puzzleMenuHolder.myAnim.transform.localPosition = Vector3.zero;
        puzzleMenuHolder.myAnim.transform.localRotation = Quaternion.identity;
        puzzleMenuHolder.myAnim.transform.localScale = Vector3.one;

        puzzleMenuHolder.buildedPuzzleHolder.transform.localPosition = Vector3.zero;
        puzzleMenuHolder.buildedPuzzleHolder.transform.localRotation = Quaternion.identity;

        transform.localScale = finalScale;

        SetMesh(!PlayerInfo.Instance.IsSceneAwailable(levelID), true);

        isZoomStart = false;
        isShoot = false;
    }

    void PlayBlowAnim()
    {
        // Hides the background during the blow-up; SetMesh turns it back on.
        background.enabled = false;
        puzzleMenuHolder.BlowUpPuzzle();
    }

    /// <summary>
    /// Pending Invoke calls are not cancelled here, so a queued Shoot or zoom step still runs
    /// afterwards.
    /// </summary>
    public void DisableAllAction()
    {
        isZoomStart = false;
        hooked = null;
        isShoot = false;
    }

    private float delay = 1;
    /// <summary>
    /// Base fly-in weight: position moves 0.07 and scale and rotation 0.035 of the remaining way
    /// per 60 fps frame.
    /// </summary>
    private float lerp = 0.035f;

    /// <summary>
    /// Zoom wins over hooked, and hooked wins over the fly-in.
    /// </summary>
    void Update()
    {
        if (isZoomStart)
        {
            if (isZoomForceToEnd)
                zoomInFactor = Mathf.Clamp01(zoomInFactor + lerp * Time.deltaTime * 60);
            float zoomLerp = zoomInFactor * Time.deltaTime * 60;
            Vector3 pos = transform.localPosition;
            pos.x = Mathf.Lerp(pos.x, zoomTo.x, zoomAditionalLerp.x + zoomLerp);
            pos.y = Mathf.Lerp(pos.y, zoomTo.y, zoomAditionalLerp.y + zoomLerp);
            pos.z = Mathf.Lerp(pos.z, zoomTo.z, zoomAditionalLerp.z + zoomLerp);
            transform.localPosition = pos;
            transform.localRotation = Quaternion.Lerp(transform.localRotation, zoomAngle, zoomLerp);

            // The weight is zoomLerp times deltaTime*60 again, so it equals zoomLerp at 60 fps but
            // is twice zoomLerp at 30 fps.
            transform.localScale = Vector3.Lerp(transform.localScale, finalScale, zoomLerp * Time.deltaTime * 60);
        }
        else if (hooked)
        {
            transform.position = new Vector3(hooked.position.x, hooked.position.y, transform.position.z);
        }
        else if (isShoot)
        {
            transform.position = Vector3.Lerp(transform.position, finalPos, 2 * lerp * Time.smoothDeltaTime * 60);
            transform.localScale = Vector3.Lerp(transform.localScale, finalScale, lerp * Time.smoothDeltaTime * 60);
            transform.rotation = Quaternion.LerpUnclamped(transform.rotation, finalRotate, lerp * Time.smoothDeltaTime * 60);
        }
    }

    /// <summary>
    /// Unlocked-part count the current puzzleMesh was built for; starting at -1 makes the first
    /// build happen.
    /// </summary>
    private int lastCachedPuzzleOpen = -1;
    /// <summary>
    /// Ends in one of three states: combined puzzle mesh with the main material, locked card with
    /// closePuzzleMat, or unlocked card with openPuzzleMat.
    /// </summary>
    public void SetMesh(bool isPuzzleMesh = false, bool alwaysBuildLockMesh = false)
    {
        if (isPuzzleMesh)
        {
            IsUnlocked = false;
            int countOpen = PlayerInfo.Instance.UnlockedPuzzlesCount(levelID);
            // Every call in this file passes alwaysBuildLockMesh as true, so a locked card always
            // takes this branch.
            if (countOpen != 0 || alwaysBuildLockMesh)
            {
                if (lastCachedPuzzleOpen != countOpen)
                {
                    puzzleMenuHolder.RebuildPuzzle();

                    lastCachedPuzzleOpen = countOpen;
                    Vector3 cachedPos = transform.position;
                    Vector3 cachedS = transform.localScale;
                    Quaternion cachedQ = transform.rotation;

                    // With the card at the origin, unit scale and no rotation, the children's
                    // localToWorldMatrix values place the combined mesh in the card's own space;
                    // the cached pose is restored afterwards.
                    this.transform.position = Vector3.zero;
                    this.transform.localScale = Vector3.one;
                    this.transform.rotation = Quaternion.identity;

                    MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
                    // Length - 1 leaves room for every MeshFilter except the card's own, which the
                    // loop skips; this relies on the card object holding exactly one.
                    CombineInstance[] combine = new CombineInstance[meshFilters.Length - 1];

                    int i = 0;
                    int j = 0;
                    while (i < meshFilters.Length)
                    {
                        if (meshFilters[i].gameObject == this.gameObject)
                        {
                            ++i;
                            continue;
                        }

                        Mesh partMesh = combine[j].mesh = meshFilters[i].sharedMesh;
                        combine[j].transform = meshFilters[i].transform.localToWorldMatrix;

                        // Each baked part is deactivated so only the combined mesh draws it.
                        meshFilters[i].gameObject.SetActive(false);

                        try
                        {
                            Material mat = meshFilters[i].GetComponent<Renderer>().material;

                            // Material values are packed into vertex colours. Brightness maps
                            // through (b+1)*0.5, so -1, 0 and 1 become 0, 0.5 and 1, while
                            // saturation and contrast are halved. The colours are written into the
                            // part's shared mesh before combining.
                            float brightness = (mat.GetFloat("_Brightness") + 1) * .5f;
                            float saturation = mat.GetFloat("_Saturation") * .5f;
                            float contrast = mat.GetFloat("_Contrast") * .5f;

                            Color[] cols = new Color[partMesh.vertexCount];
                            for (int k = 0; k < cols.Length; ++k)
                                cols[k] = new Color(brightness, saturation, contrast, 1);

                            combine[j].mesh.colors = cols;
                        }
                        catch { }

                        ++j;
                        ++i;
                    }

                    if (puzzleMesh != null)
                        Destroy(puzzleMesh);
                    puzzleMesh = new Mesh();
                    // Merges submeshes into one and applies each part's matrix.
                    puzzleMesh.CombineMeshes(combine, true, true);
                    transform.gameObject.SetActive(true);

                    transform.position = cachedPos;
                    transform.localScale = cachedS;
                    transform.rotation = cachedQ;
                }
                else
                {
                    // The count is unchanged, so the cached puzzleMesh is reused; the holder is
                    // rebuilt and its placed parts hidden again.
                    puzzleMenuHolder.RebuildPuzzle();
                    foreach (var part in puzzleMenuHolder.puzzlePlacePos)
                        part.Key.gameObject.SetActive(false);
                }

                transform.GetComponent<MeshFilter>().mesh = puzzleMesh;

                // Assigning a material swaps its texture too, so the current main texture is
                // carried onto the new material; the other two branches do the same.
                Texture mainT = background.material.mainTexture;
                background.material = mainMaterial;
                background.material.mainTexture = mainT;
            }
            else
            {
                if (puzzleMesh != null)
                {
                    // The card snaps to the pose of the holder's first child only if a combined
                    // mesh exists.
                    transform.rotation = puzzleMenuHolder.transform.GetChild(0).transform.rotation;
                    transform.position = puzzleMenuHolder.transform.GetChild(0).transform.position;
                }

                if (puzzleMenuHolder != null)
                    puzzleMenuHolder.HideGrid();

                Texture mainT = background.material.mainTexture;
                background.material = closePuzzleMat;
                background.material.mainTexture = mainT;
            }
        }
        else
        {
            IsUnlocked = true;
            if (puzzleMesh != null)
            {
                // The combined mesh reference is dropped and the card snaps to the holder's first
                // child.
                puzzleMesh = null;
                transform.rotation = puzzleMenuHolder.transform.GetChild(0).transform.rotation;
                transform.position = puzzleMenuHolder.transform.GetChild(0).transform.position;
            }

            if (puzzleMenuHolder != null)
                puzzleMenuHolder.DestroyGrid();

            Texture mainT = background.material.mainTexture;
            background.material = openPuzzleMat;
            background.material.mainTexture = mainT;
        }

        // Re-enables the background hidden by PlayBlowAnim.
        background.enabled = true;
    }
}
