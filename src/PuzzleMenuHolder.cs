/*
 * Lays out a grid of puzzle parts for one level, keeps each part's home local position in
 * puzzlePlacePos, and drives the menu animations that scatter the parts and gather them back.
 * BuildPuzzle has to run first, because it fills puzzleGrid and puzzlePlacePos, which the other
 * methods iterate. BlowUpPuzzle schedules SplitPuzzle, which flies each part outward and nudges
 * buildedPuzzleHolder. GroupUpPuzzle cancels that and flies the parts home, counting arrivals in
 * ShootEndCallback. Unlock state comes from PlayerInfo by each part's position in the dictionary's
 * enumeration, so that order ties a part to its unlock index.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleMenuHolder : MonoBehaviour {

	public Vector2 gridSize = new Vector3(3,3);
	[SerializeField] GameObject UnlockAnim;
	[SerializeField] protected float puzzlePartBorder = 0.1f;
	[SerializeField] private float blowUpRadius = 5f;
	[SerializeField] public Animation myAnim;
	[SerializeField] public ParticleSystem ps;
	public int puzzleLevelID;
	[SerializeField] private float puzzleZPos = 0f;
	[SerializeField] private Transform puzzles;

	public BuildedPuzzleHolder buildedPuzzleHolder;

	/// <summary>
	/// Indexed [x][y], x for columns and y for rows; null until BuildPuzzle and again after
	/// ClearGrid.
	/// </summary>
	private PuzzlePart[][] puzzleGrid;

	/// <summary>
	/// Maps each part to the local position it was built at; GroupUpPuzzle and RebuildPuzzle send
	/// parts back to these values.
	/// </summary>
	public Dictionary<PuzzlePart, Vector3> puzzlePlacePos = new Dictionary<PuzzlePart, Vector3>();
	private Vector3 toPos = new Vector3(0f, 0f, 0f);
	public TouchLocalController touchLocalController;
	public bool isGameOnly = false;
	/// <summary>
	/// Counts the parts reported home to ShootEndCallback during one GroupUpPuzzle.
	/// </summary>
	private int placed = 0;

	private void Awake () {
		touchLocalController = GetComponent<TouchLocalController>();
	}

	/// <summary>
	/// Compares the squared distance from tapped to each part's current world position, not its
	/// stored home. With no parts it returns null, and minDst stays int.MaxValue.
	/// </summary>
	public PuzzlePart FindClosest(Vector3 tapped, out float minDst) {
		minDst = int.MaxValue;
		PuzzlePart _closest = null;
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			float dstTemp = (tapped - drop.Key.transform.position).SqrMagnitude ();
			if (dstTemp < minDst) {
				minDst = dstTemp;
				_closest = drop.Key;
			}
		}
		return _closest;
	}

	public void BlowUpPuzzle () {
		myAnim.Play ("PuzzleBlowUp");
		// Drops any SplitPuzzle scheduled by an earlier call, so only this one fires, 1.075 s
		// later.
		CancelInvoke ();
		Invoke ("SplitPuzzle", 1.075f);
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			drop.Key.gameObject.SetActive(true);
		}
	}

	public void GroupUpPuzzle () {
		myAnim.Play ("PuzzleGroupUp");
		// Also cancels a pending SplitPuzzle, so grouping up within 1.075 s of BlowUpPuzzle stops
		// the scatter.
		CancelInvoke ();
		placed = 0;
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) {
			// Each part flies from where it is now to its home; parts that are already unlocked
			// report to ShootEndCallback at once.
			drop.Key.ShootMe (drop.Key.transform.localPosition, drop.Value, 0.15f, ShootEndCallback);
		}
	}

	private void ShootEndCallback (PuzzlePart puzzlePart) {
		// Once every part has reported, all parts switch to the assembled shader; with an empty
		// dictionary no callback comes and nothing changes.
		if (++placed >= puzzlePlacePos.Count) {
			foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) {
				drop.Key.myRenderer.material.shader = Singleton<PuzzleLevel>.Instance.puzzleShader;
			}
		}
	}

	void SplitPuzzle () {
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			drop.Key.ShootMe(blowUpRadius, touchLocalController, isGameOnly);
			drop.Key.myRenderer.material.shader = Singleton<PuzzleLevel>.Instance.puzzleBlowUpShader;
		}
		buildedPuzzleHolder.JerkUp (transform.position, puzzleLevelID, 3f);
	}


	void Update () {
		// Eases toward toPos, the origin, by 15% of the remaining distance per frame at 60 fps;
		// scaling by deltaTime keeps other frame rates about as fast.
		transform.localPosition = Vector3.Lerp (transform.localPosition, toPos, 0.15f*Time.deltaTime*60f);
	}

	public void BuildGamePuzzle () {
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			drop.Key.gameObject.SetActive(true);
			drop.Key.enabled = true;
		}
	}
		
	public void BuildPuzzle (Vector2 gridSize, int borderShift = 0, float unlockZDst = -1) {
		// Grids below 2 cells on either axis are raised to 2; gridSize is a struct copy, so the
		// caller's value is untouched.
		if (gridSize.x < 2) {
			gridSize.x = 2;
		}
		if (gridSize.y < 2) {
			gridSize.y = 2;
		}
		// The cell size is the smaller of the level's default area divided by cells per axis,
		// shrunk by the border on both sides. Example: default 6x6, grid 3x3 and border 0.1 give
		// min(2, 2) * 0.8 = 1.6.
		float dimMax = Mathf.Min (Singleton<PuzzleLevel>.Instance.defaultGridSize.x / gridSize.x, Singleton<PuzzleLevel>.Instance.defaultGridSize.y / (gridSize.y)) * (1f - (2f * puzzlePartBorder));
		DestroyGrid ();
		this.gridSize = gridSize;
		puzzleGrid = new PuzzlePart[(int)gridSize.x][];
		for (int i = 0; i < puzzleGrid.Length; i++) {
			puzzleGrid [i] = new PuzzlePart[(int)gridSize.y];
		}
		PuzzlePart.PuzzleSides sides = new PuzzlePart.PuzzleSides ();
		// This is half the grid's span, subtracted from each cell so the grid is centered on the
		// origin; with 3 cells of 1.6, x = 0 lands at -1.6 and x = 2 at 1.6.
		Vector3 center = new Vector3 ((gridSize.x - 1f) * dimMax / 2f, (gridSize.y - 1f) * dimMax / 2f, 0);
		for (int x = 0; x < puzzleGrid.Length; x++) {
			for (int y = 0; y < puzzleGrid [x].Length; y++) {
				// Left and bottom read the already built neighbor's right and up values and negate
				// them, so touching edges match. Outer edges get 0, inner right and up edges are
				// requested as 9, and GetPuzzle takes sides by ref.
				sides.left = x == 0 ? 0 : -puzzleGrid [x - 1] [y].puzzleSides.right;
				sides.bottom = y == 0 ? 0 : -puzzleGrid [x] [y - 1].puzzleSides.up;
				sides.right = x < puzzleGrid.Length - 1 ? 9 : 0;
				sides.up = y < puzzleGrid [x].Length - 1 ? 9 : 0;
				puzzleGrid [x] [y] = Singleton<PuzzleLevel>.Instance.GetPuzzle (ref sides, puzzleLevelID);
				puzzleGrid [x] [y].transform.localPosition = new Vector3 (0f, 0f, 0f);
				puzzleGrid [x] [y].CalculateUV (gridSize, new Vector2 (x, y), puzzlePartBorder);
				puzzleGrid [x] [y].transform.localPosition = new Vector3 (x * dimMax, y * dimMax, puzzleZPos) - center;
				// The negative x scale mirrors the part horizontally.
				puzzleGrid [x] [y].transform.localScale = new Vector3 (-dimMax, dimMax, dimMax);
				puzzleGrid [x] [y].index = new Vector2 (x, y);
				puzzleGrid [x] [y].hookedBlock = buildedPuzzleHolder;
				// hookedPos is taken before reparenting; SetParent with worldPositionStays false
				// keeps this same local value under puzzles.
				puzzleGrid [x] [y].hookedPos = puzzleGrid [x] [y].transform.localPosition;
				puzzleGrid [x] [y].sceneID = puzzleLevelID;
				puzzleGrid [x] [y].borderShift = borderShift;
				puzzleGrid [x] [y].unlockZDstDefault = unlockZDst;
				puzzlePlacePos.Add (puzzleGrid [x] [y], puzzleGrid [x] [y].transform.localPosition);
				puzzleGrid [x] [y].transform.SetParent (puzzles.transform, false);
			}
		}
		// Picks the middle cell, rounding down on even counts: 3 cells give index 1, and 4 cells
		// also give 1.
		int middleX = (int)Mathf.Ceil(puzzleGrid.Length / 2f - 1);
		PuzzlePart mainPuzzle = puzzleGrid [middleX][(int)Mathf.Ceil(puzzleGrid [middleX].Length / 2f - 1)];
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			drop.Key.hocked = mainPuzzle;
		}
		// Unlocked parts snap straight into buildedPuzzleHolder through AddToHook.
		UpdatePuzzlesUnlock (true);
	}

	public void RebuildPuzzle () {
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) {
			drop.Key.gameObject.SetActive (true);
			drop.Key.PlacePuzzleTo (drop.Value);
		}
		ps.gameObject.SetActive (false);
		UpdatePuzzlesUnlock ();
	}

	public void HideGrid () {
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) {
			drop.Key.gameObject.SetActive (false);
		}
	}
		
	public void DestroyGrid () {
		if (puzzleGrid != null) {
			for (int i = 0; i < puzzleGrid.Length; i++) {
				for (int j = 0; j < puzzleGrid [i].Length; j++) {
					if (puzzleGrid [i] [j] != null) {
						Destroy (puzzleGrid [i] [j].gameObject);
						puzzlePlacePos.Remove (puzzleGrid [i] [j]);
					}
				}
			}
		}
		// After the grid cells are gone, this also destroys any part still left in the dictionary,
		// then ClearGrid empties both.
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) {
			Destroy (drop.Key.gameObject);
		}
		ClearGrid ();
	}

	public void ClearGrid () {
		puzzlePlacePos.Clear ();
		puzzleGrid = null;
		if (myAnim != null) {
			myAnim.Stop ();
		}
	}

	public void UpdatePuzzlesUnlock () {
		// Refreshes each part's unlock flag by its enumeration index and re-enables it; a part's
		// setter only reacts when the value differs from its cached one.
		if (isGameOnly) {
			return;
		}
		int puzzleLevelNumber = 0;
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			bool isUnlocked = Singleton<PlayerInfo>.Instance.IsPuzzleUnlocked (puzzleLevelID, puzzleLevelNumber);
			drop.Key.isUnlocked = isUnlocked;
			drop.Key.enabled = true;
			puzzleLevelNumber++;
		}
	}

	/// <summary>
	/// Like the parameterless overload, but it snaps unlocked parts into the hooked block instead
	/// of re-enabling the parts.
	/// </summary>
	public void UpdatePuzzlesUnlock (bool addToHook) {
		if (isGameOnly) {
			return;
		}
		int puzzleLevelNumber = 0;
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			bool isUnlocked = Singleton<PlayerInfo>.Instance.IsPuzzleUnlocked (puzzleLevelID, puzzleLevelNumber);
			drop.Key.isUnlocked = isUnlocked;
			if (drop.Key.isUnlocked && !isGameOnly) {
				drop.Key.AddToHook ();
			}
			puzzleLevelNumber++;
		}
	}

	/// <summary>
	/// Handles parts that PlayerInfo now reports unlocked while the part still holds false. Each
	/// such part is pulled toward the parent origin, disabled and given an UnlockAnim child. Later
	/// parts are pulled further in, with scale 0.8, then 0.744, then about 0.692. Their zPos goes
	/// -1, -0.5, 0 and so on, up to 2, where it is held. The part's own isUnlocked is not set here.
	/// </summary>
	public void ShowUnlockedPuzzle () {
		if (isGameOnly) {
			return;
		}
		int puzzleLevelNumber = 0;
		float zPos = -1f;
		float scale = 0.8f;
		foreach (KeyValuePair<PuzzlePart, Vector3> drop in puzzlePlacePos) { 
			bool isUnlocked = Singleton<PlayerInfo>.Instance.IsPuzzleUnlocked (puzzleLevelID, puzzleLevelNumber);
			if (!drop.Key.isUnlocked && isUnlocked) {
				Vector3 localPos = drop.Key.transform.localPosition;
				localPos *= scale;
				drop.Key.transform.localPosition = localPos;
				drop.Key.enabled = false;
				GameObject anim = Instantiate (UnlockAnim);
				anim.transform.SetParent(drop.Key.transform);
				anim.transform.localPosition = Vector3.zero;
				anim.transform.localRotation = Quaternion.identity;
				anim.GetComponent<UnlockedPuzzleAnim> ().zPos = zPos;
				zPos+= 0.5f;
				scale *= 0.93f;
				if (zPos > 2f) {
					zPos = 2f;
				}
			}
			puzzleLevelNumber++;
		}
	}
}
