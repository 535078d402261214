/*
 * A single puzzle piece that remaps its mesh UVs to one cell of the picture and animates itself
 * each frame through four exclusive states, checked in order in Update. These states are the
 * unlock spin started by BuyMe, the flight into hookedBlock, a shot flight to shootTo while
 * locked, and otherwise easing its z rotation toward angle. Setting isUnlocked to a new value
 * either starts BuyMe or greys the piece out. BuyMe also arms the hook flight, which therefore
 * runs only after the spin ends. ShootMe starts a flight and may report its end through a one-shot
 * callback.
 */
using UnityEngine;

public class PuzzlePart : MonoBehaviour {
	public Renderer myRenderer;
	public bool isUnlocked {
		get {
			return _isUnlocked;
		}
		set {
			SetIsUnlocked (value);
		}
	}
	/// <summary>
	/// _isUnlockedCached is the value SetIsUnlocked compares against; both fields start true, so a
	/// fresh part first reacts when it is set to false.
	/// </summary>
	private bool _isUnlocked = true;
	private	bool _isUnlockedCached = true;
	public delegate void ShootEndCallBack(PuzzlePart p);
	[System.Serializable]
	public struct PuzzleSides {
		public int left;
		public int up;
		public int right;
		public int bottom;
	}
	public PuzzleSides puzzleSides {
		get {
			return _puzzleSides;
		}
	}

	[SerializeField] private PuzzleSides _puzzleSides;
	protected bool isShooted;
	protected Vector3 fixedPos;
	/// <summary>
	/// Cleared before it is called, so each callback fires at most once per ShootMe.
	/// </summary>
	private ShootEndCallBack shootEndCallBack;
	private float angle;
	private float shootTime;
	private Vector3 shootFrom;
	private	Vector3 shootTo;
	private float speed = 0.15f;
	private	bool isUnlockingChange;

	private float unlockingTime;
	public bool unlocking = false;
	[SerializeField] private float puzzleChangeColorThreshold = 1f;
	[SerializeField] private AnimationCurve unlockRotateCurve;
	[SerializeField] public ParticleSystem uncoverParticleSystemPrefab;
	private	ParticleSystem uncoverParticleSystem;

	void Awake () {
		myRenderer = GetComponent<Renderer>();
	}

	public virtual void CalculateUV (Vector2 gridSize, Vector2 gridPos, float border) {
		MeshFilter mf = GetComponent<MeshFilter> ();
		float innerSize = 1f - (2f * border);
		// MeshFilter.mesh gives this renderer its own copy of the mesh, so the UV change does not
		// reach other parts sharing it.
		Mesh mesh = mf.mesh;
		Vector2[] uvs = mesh.uv;
		Vector2 cellSize = new Vector2 (innerSize / gridSize.x, innerSize / gridSize.y);
		Vector2 cellPos = new Vector2 (gridPos.x / gridSize.x, gridPos.y / gridSize.y);
		for (int i = 0; i < uvs.Length; i++) {
			// Maps a UV in 0..1 into this cell's share of the bordered area. Example: with border
			// 0.1 and 3 columns, column 1 has inner 0.8, cell width about 0.267 and offset about
			// 0.267, so u = 0 becomes 0.367 and u = 1 becomes 0.633.
			uvs [i] = new Vector2 (border + (uvs [i].x * cellSize.x) + (cellPos.x * innerSize), border + (uvs [i].y * cellSize.y) + (cellPos.y * innerSize));
		}
		mesh.uv = uvs;
		mf.mesh = mesh;
	}

	/// <summary>
	/// Snaps to placedPos, stops any shot flight, zeroes the rotation target and re-enables Update.
	/// </summary>
	public void PlacePuzzleTo (Vector3 placedPos) {
		transform.localPosition = placedPos;
		transform.localRotation = Quaternion.identity;
		fixedPos = placedPos;
		isShooted = false;
		angle = 0f;
		enabled = true;
	}

	public void ShootMe (Vector3 from, Vector3 to, float speed = 0.15f, ShootEndCallBack shootEndCallBack = null) {
		this.shootEndCallBack = shootEndCallBack;
		this.speed = speed;
		isShooted = true;
		shootTime = 0f;
		shootFrom = from;
		shootTo = to;
		// Flights end on the parent's z = 0 plane.
		shootTo.z = 0f;
		transform.localPosition = shootFrom;

		// Update moves only locked parts, so an unlocked part would never reach the callback
		// there; it is reported here at once instead.
		if (isUnlocked && shootEndCallBack != null) {
			ShootEndCallBack temp = shootEndCallBack;
			shootEndCallBack = null;
			temp (this);
		}
	}

	/// <summary>
	/// Scatters the part outward. The direction is its current angle from the parent origin plus up
	/// to 0.2 rad of jitter, the distance is 0.8 to 1.2 times radius, and x is stretched by the
	/// screen aspect. Example: a part at (1, 1) with radius 5, no jitter, distance 5 and aspect
	/// 16/9 targets about (6.29, 3.54).
	/// </summary>
	public void ShootMe (float radius, TouchLocalController touchLocalController, bool isGameOnly = false) {
		shootFrom = transform.localPosition;
		float dx = Random.Range (radius * 0.8f, radius * 1.2f);
		Vector3 pos = transform.localPosition;
		float aspect = (float)Screen.width / Screen.height;
		float atan = Mathf.Atan2 (pos.y, pos.x) + Random.Range (-0.2f, 0.2f);
		shootTo = new Vector3 (dx * Mathf.Cos (atan) * aspect, dx * Mathf.Sin (atan), transform.localPosition.z);
		float scale = transform.localScale.y * 0.66f;

		// borders is the point the controller returns for the far screen corner at this part's
		// world z. It is shrunk by two thirds of the part's scale plus borderShift so the part
		// stays on screen.
		Vector3 borders = touchLocalController.GetTapOnPlane (new Vector2 (Screen.width, Screen.height), new Vector3 (0, 0, -1), transform.position.z);
		borders.x -= scale + borderShift;
		borders.y -= scale + borderShift;

		// In game mode the part becomes a locked game puzzle, so Update runs the shot flight and
		// later the isGamePuzzle hook path. _isUnlocked is written directly, which leaves
		// _isUnlockedCached as it was.
		if (isGameOnly) {
			isHook = false;
			enabled = true;
			_isUnlocked = false;
			isGamePuzzle = true;
		}

		// The local target is converted to world space by placing the part there, clamped to plus
		// or minus borders, then converted back. The ShootMe call below returns the part to
		// shootFrom.
		transform.localPosition = shootTo;
		shootTo = transform.position;
		shootTo.x = Mathf.Clamp (shootTo.x, -borders.x, borders.x);
		shootTo.y = Mathf.Clamp (shootTo.y, -borders.y, borders.y);
		// Targets inside the lower-left corner region are lifted to at least 3.7 above the bottom
		// border.
		if (shootTo.y < -borders.y + 3.7f && shootTo.x < -borders.x + 6.7f) {
			shootTo.y = -borders.y + 3.7f;
		}
		transform.position = shootTo;
		shootTo = transform.localPosition;
		ShootMe (shootFrom, shootTo, 0.15f);
	}

	void Update () {
		// The unlock spin lasts about one second. The random z wobble shrinks from ±70 degrees at
		// the start to ±35 at the end, as (2 - t) * 35. Meanwhile z eases toward unlockZDst ever
		// more slowly, x and y drift to rndHoock, and y rotation follows unlockRotateCurve.
		if (unlocking) {
			unlockingTime += Time.deltaTime;
			float val = unlockRotateCurve.Evaluate (unlockingTime);
			float rndable = (2f - unlockingTime) * 35f;
			angle = Random.Range (-rndable, rndable);
			Vector3 pos = transform.localPosition;
			pos.z = Mathf.Lerp (pos.z, unlockZDst, (1f - unlockingTime) * 0.3f); 
			pos.x = Mathf.Lerp (pos.x, rndHoock.x, 0.1f);
			pos.y = Mathf.Lerp (pos.y, rndHoock.y, 0.1f);
			transform.localPosition = pos;
			transform.localRotation = Quaternion.LerpUnclamped (transform.localRotation, Quaternion.Euler (0, val, 0), unlockingTime * 0.5f);
			transform.localRotation = Quaternion.LerpUnclamped (transform.localRotation, Quaternion.Euler (0, 0, angle), 0.2f * Time.deltaTime * 60f);
			if (unlockingTime > puzzleChangeColorThreshold) {
				myRenderer.material.SetFloat ("_Brightness", Mathf.Lerp (myRenderer.material.GetFloat ("_Brightness"), 0f, 0.2f * Time.deltaTime * 60f));
				myRenderer.material.SetFloat ("_Saturation", Mathf.Lerp (myRenderer.material.GetFloat ("_Saturation"), 1f, 0.2f * Time.deltaTime * 60f));
			}
			// When the spin ends, the particles made by BuyMe are destroyed and the shader values
			// return to full colour. The hook branch runs from the next frame, since hookedTime
			// did not advance during the spin.
			if (unlockingTime > 1f) {
				unlockingTime = 0f;
				Destroy (uncoverParticleSystem.gameObject);
				uncoverParticleSystem = null;
				angle = 0f;
				unlocking = false;
				myRenderer.material.SetFloat ("_Hue", 0f);
				myRenderer.material.SetFloat ("_Brightness", 0f);
				myRenderer.material.SetFloat ("_Saturation", 1f);
				myRenderer.material.SetFloat ("_Contrast", 1f);
			}
		} else if (isHook) {
			hookedTime += Time.deltaTime;
			// hookedTime starts at 1, so a part whose isHook is still true settles here on its
			// first Update.
			if (hookedTime >= 1f) {
				if (isGamePuzzle) {
					isHook = false;
					transform.localPosition = hookedPos;
					transform.localRotation = Quaternion.identity;
				} else {
					// Menu parts stop updating; only a part whose unlock state has changed moves
					// into hookedBlock and nudges it.
					enabled = false;
					isHook = false;
					if (isUnlockingChange) {
						transform.SetParent (hookedBlock.transform);
						transform.localPosition = hookedPos;
						transform.localRotation = Quaternion.identity;
						hookedBlock.JerkUp (hookedPos, sceneID);
					}
				}
			} else if (hookedTime < 0.1f) {
				// For the first 0.1 s the part moves 0.5 lower in z and straightens.
				Vector3 newPos = transform.localPosition;
				newPos.z -= 0.5f;
				transform.localPosition = Vector3.Lerp (transform.localPosition, newPos, hookedTime * 2.5f);
				transform.localRotation = Quaternion.Lerp (transform.localRotation, Quaternion.identity, 0.2f * Time.deltaTime * 60f);
			} else {
				// After that it flies to hookedPos in hookedBlock's space; coming within 0.1 sets
				// the timer to 1, so the next frame finishes the flight.
				Vector3 newPos = hookedBlock.transform.TransformPoint (hookedPos);
				transform.position = Vector3.Lerp (transform.position, newPos, hookedTime * 2.5f);
				transform.rotation = Quaternion.Lerp (transform.rotation, hookedBlock.transform.rotation, 0.2f * Time.deltaTime * 60f);
				if (Vector3.Distance(newPos, transform.position) < 0.1f) {
					hookedTime = 1f;
				}
			}
		} else if (isShooted && !isUnlocked) {
			Quaternion toAnge = Quaternion.Euler (0, 0, angle);
			transform.localRotation = Quaternion.Lerp (transform.localRotation, toAnge, speed * Time.deltaTime * 60f);
			shootTime += Time.deltaTime;
			// Speed grows by 0.001 per frame. The flight ends after one second or within 0.02 of
			// shootTo, snapping exactly onto it.
			speed += 0.001f;
			transform.localPosition = Vector3.Lerp (transform.localPosition, shootTo, speed * Time.deltaTime * 60f);
			if (shootTime >= 1f || Vector3.Distance(transform.localPosition, shootTo) < 0.02f) {
				isShooted = false;
				transform.localPosition = shootTo;
				if (shootEndCallBack != null) {
					ShootEndCallBack temp = shootEndCallBack;
					shootEndCallBack = null;
					temp (this);
				}
			}
		} else {
			Quaternion toAnge = Quaternion.Euler (0, 0, angle);
			transform.localRotation = Quaternion.Lerp (transform.localRotation, toAnge, speed * Time.deltaTime * 60f);
		}
	}

	public BuildedPuzzleHolder hookedBlock;
	public PuzzlePart hocked;
	public Vector2 index;
	public Vector3 hookedPos;
	private	Vector3 rndHoock;

	public bool isHook = true;
	/// <summary>
	/// A value of 1 means no hook flight is under way.
	/// </summary>
	private float hookedTime = 1f;
	private	float unlockZDst = -1f;
	internal void AddToHook () {
		transform.SetParent (hookedBlock.transform);
		transform.localPosition = hookedPos;
		transform.localRotation = Quaternion.identity;
	}

	public int sceneID = 0;
	public float borderShift = 0f;
	public float unlockZDstDefault = -1f;
	public bool wasBuyed = false;

	/// <summary>
	/// Starts the unlock. The particles are made once and reparented to this part. Setting both
	/// unlocking and isHook with hookedTime 0 runs the spin first and the hook flight after it.
	/// unlockZDst is unlockZDstDefault ±0.25, and rndHoock lies within ±1 in x and y and -0.1 to
	/// 0.5 in z of the current position.
	/// </summary>
	public void BuyMe () {
		if (uncoverParticleSystem == null) {
			uncoverParticleSystem = (ParticleSystem)Instantiate (uncoverParticleSystemPrefab, Vector3.zero, Quaternion.identity);
		}
		uncoverParticleSystem.transform.SetParent (transform, false);
		uncoverParticleSystem.Play ();
		if (Singleton<PlayerInfo>.Instance.IsSceneAwailable(sceneID)) {
			uncoverParticleSystem.maxParticles = 10;
		}
		unlocking = true;
		isHook = true;
		hookedTime = 0f;
		wasBuyed = true;
		unlockZDst = Random.Range (unlockZDstDefault - 0.25f, unlockZDstDefault + 0.25f);
		rndHoock = transform.localPosition + new Vector3 (Random.Range (-1.0f, 1.0f), Random.Range (-1.0f, 1.0f), Random.Range (-0.1f, 0.5f));
	}

	private bool isGamePuzzle = false;
	/// <summary>
	/// Acts only when the value differs from the cached one, and marks isUnlockingChange so the
	/// hook flight will reparent. Unlocking starts BuyMe, while locking stops both animations and
	/// greys the material out.
	/// </summary>
	private void SetIsUnlocked (bool sendedIsUnlocked) {
		if (_isUnlockedCached != sendedIsUnlocked) {
			_isUnlocked = _isUnlockedCached = sendedIsUnlocked;
			isUnlockingChange = true; 
			if (isUnlocked) {
				BuyMe ();
			} else {
				unlocking = false;
				isHook = false;
				myRenderer.material.SetFloat ("_Hue", 0f);
				myRenderer.material.SetFloat ("_Brightness", -0.1f);
				myRenderer.material.SetFloat ("_Saturation", 0f);
				myRenderer.material.SetFloat ("_Contrast", 1f);
			}
		}
	}

	/// <summary>
	/// Editor markers for each edge: a value of 1 draws a sphere outside the part at 1.2
	/// half-widths, and -1 draws one inside at 0.8.
	/// </summary>
	void OnDrawGizmos () {
		Vector2 dif = GetComponent<Renderer> ().bounds.size / 2f;
		Gizmos.color = Color.green;
		if (_puzzleSides.left == 1) {
			Gizmos.DrawSphere (transform.position + new Vector3 (-dif.x * 1.2f, 0, 0), dif.x * 0.25f);
		} else if (_puzzleSides.left == -1) {
			Gizmos.DrawSphere (transform.position + new Vector3 (-dif.x * 0.8f, 0, 0), dif.x * 0.25f);
		}
		if (_puzzleSides.right == 1) {
			Gizmos.DrawSphere (transform.position + new Vector3 (dif.x * 1.2f, 0, 0), dif.x * 0.25f);
		} else if (_puzzleSides.right == -1) {
			Gizmos.DrawSphere (transform.position + new Vector3 (dif.x * 0.8f, 0, 0), dif.x * 0.25f);
		}
		if (_puzzleSides.up == 1) {
			Gizmos.DrawSphere (transform.position + new Vector3 (0, dif.y * 1.2f, 0), dif.y * 0.25f);
		} else if (_puzzleSides.up == -1) {
			Gizmos.DrawSphere (transform.position + new Vector3 (0, dif.y * 0.8f, 0), dif.y * 0.25f);
		}
		if (_puzzleSides.bottom == 1) {
			Gizmos.DrawSphere (transform.position - new Vector3 (0, dif.y * 1.2f, 0), dif.y * 0.25f);
		} else if (_puzzleSides.bottom == -1) {
			Gizmos.DrawSphere (transform.position - new Vector3 (0, dif.y * 0.8f, 0), dif.y * 0.25f);
		}
	}
}
