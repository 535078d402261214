/*
 * Turns touches into taps on animals and scene objects while the game is in play. Update tracks at
 * most two fingers by fingerId. A new finger runs StartTouch, which raycasts from the main camera
 * and starts either an Animal's action, subject to a per-animal cooldown, or an AdditionalAction.
 * A finished finger runs EndTouch, which ends that Animal's action. The other public methods
 * project screen points onto planes or return the object under a point, and SetTapEnable clears
 * tracked fingers without calling EndTouch.
 */
using UnityEngine;
using System.Collections.Generic;

public class TapController : Singleton<TapController> {

	/// <summary>
	/// Per-finger state. Swipe positions are stored as fractions of screen width and height.
	/// </summary>
	public struct TouchData
	{
		public bool isSwipeDown;
		public Vector2 firstSwipePos;
		public Vector2 currentSwipePos;

        public int pointerID;
		public Animal animal;
	}

	bool isTapEnable = false;

	[SerializeField]
	private Camera myCamera;

	/// <summary>
	/// Plane with normal (0,0,-1) through the origin, that is the z = 0 plane. GetTappedPlanePos
	/// and GetTapInSceneCoord project onto it.
	/// </summary>
	private Plane hPlane = new Plane(new Vector3(0, 0, -1), Vector3.zero);
	
	// Dict of touches
	private Dictionary<int, TouchData> touchesList = new Dictionary<int, TouchData>();

	/// <summary>
	/// Gets a value indicating whether this instance is tap enable.
	/// </summary>
	/// <value><c>true</c> if this instance is tap enable; otherwise, <c>false</c>.</value>
	public bool IsTapEnable {
		get {
			return isTapEnable;
		}
	}

	public override void AfterInitInstance() {
		isTapEnable = true;
	}

    void Awake() {
        InitInstance();
    }

    /// <summary>
    /// Plane(origin, z) uses origin as the plane normal and z as its distance from the world
    /// origin. Returns the zero vector when the ray misses or runs parallel to the plane.
    /// </summary>
    public Vector3 GetTapOnPlane(Vector2 screenCoord, Vector3 origin, float z)
    {
        Ray ray = myCamera.ScreenPointToRay(new Vector3(screenCoord.x, screenCoord.y, 0));
        Vector3 hitPoint3d = new Vector3();
        //2d tap coords
        Plane hPlane = new Plane(origin, z);
        float enter = 0.0f;
        if(hPlane.Raycast(ray, out enter))
        {
            hitPoint3d = ray.GetPoint(enter);
        }
        return hitPoint3d;
    }

    /// <summary>
    /// Returns the zero vector when no camera is assigned or the ray does not meet the z = 0 plane.
    /// </summary>
    public Vector3 GetTappedPlanePos(Vector3 screenPos)
    {
        if(myCamera == null)
        {
            return Vector3.zero;
        }
        screenPos.z = -myCamera.transform.position.z;
        Ray ray = myCamera.ScreenPointToRay(screenPos);
        float enter = 0.0f;
        if(hPlane.Raycast(ray, out enter))
        {
            Vector3 hitPoint = ray.GetPoint(enter);
            return hitPoint;
        }
        return new Vector3(0, 0, 0);
    }

	public Vector3 GetTapInSceneCoord()
	{
		Ray ray = Singleton<GameController>.Instance.GetMainCamera().GetComponent<Camera>().ScreenPointToRay (Input.mousePosition);
		float enter = 0.0f;

		if (hPlane.Raycast (ray, out enter)) {
			//Get the point that is clicked
			Vector3 hitPoint = ray.GetPoint (enter);
			return hitPoint;
		}
		return new Vector3 (0, 0, 0);
	}

	/// <summary>
	/// Physics.Raycast hits only 3D colliders. Returns null when nothing is hit.
	/// </summary>
	public GameObject GetTappedGameObject()
	{
		Ray ray = Singleton<GameController>.Instance.GetMainCamera().GetComponent<Camera>().ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		
		if (Physics.Raycast (ray, out hit)) {
			return hit.collider.gameObject;
		}
		return null; 
	}

    public GameObject GetTappedGameObject(Vector3 p)
    {
        Ray ray = Singleton<GameController>.Instance.GetMainCamera().GetComponent<Camera>().ScreenPointToRay(p);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit)) {
            return hit.collider.gameObject;
        }
        return null;
    }

	public void SetTapEnable(bool isEnable){
		isTapEnable = isEnable;
		touchesList.Clear ();
	}

	void Update()
	{
		if(Singleton<GameController>.Instance.gameState != GameController.GameState.GAME_PLAY)
		{
			return;
		}

		if(!isTapEnable)
		{
			return;
		}

		// With no EventSystem, taps always pass. Otherwise there must be a touch, and the first
		// touch must not be over UI. That single check decides for all touches in the frame.
		bool canTap = UnityEngine.EventSystems.EventSystem.current == null ? true :
			Input.touches.Length > 0 && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId);

            if (Singleton<GameController>.Instance.gameState != GameController.GameState.GAME_LOSE && canTap) {
                foreach (Touch touch in Input.touches)
                {
                    TouchData touchData;
                    // A known finger is ended on Ended or Canceled and otherwise has its position
                    // updated. Either way it is not started again.
                    if (touchesList.TryGetValue(touch.fingerId, out touchData))
                    {
                        if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
                        {
                            if (touchData.isSwipeDown)
                            {
                                touchesList.Remove(touch.fingerId);
                                EndTouch(ref touchData, touch.position);
                                continue;
                            }
                        }

                        if (touchData.isSwipeDown)
                            HoldTouch(ref touchData, touch.position);

                        continue;
                    }

                    // Add touch to the list if we don't have too much touches
                    if (touchesList.Count >= 2 || touch.phase != TouchPhase.Began) continue;

                    touchData = new TouchData();
                    StartTouch(ref touchData, touch.position);
                    touchesList.Add(touch.fingerId, touchData);
                }
            }
    }

	/// <summary>
	/// Ignores the tap until TapFreezeDuration seconds of real time have passed since the last
	/// started action. With 0.5 s and a start at 10.0, a tap at 10.3 is ignored and one at 10.5
	/// goes through. The time is recorded only when StartAction returns true, so a refused action
	/// does not restart the cooldown.
	/// </summary>
	public void TapAnimal(Animal animal)
	{
		float freezeTime = animal.freezeTapTime;
		float realTime = Time.realtimeSinceStartup;

		if(realTime - freezeTime >= Singleton<PlayerInfo>.Instance.TapFreezeDuration)
		{
			bool isStarted = animal.StartAction();
            if (isStarted)
				animal.freezeTapTime = realTime;
		}
	}

	/// <summary>
	/// A touch at (540, 960) on a 1080x1920 screen is stored as (0.5, 0.5). The raycast still uses
	/// pixel coordinates.
	/// </summary>
	private void StartTouch(ref TouchData touchData, Vector2 pos)
	{
		touchData.isSwipeDown = true;
		touchData.firstSwipePos = pos;
		touchData.firstSwipePos.x /= Screen.width;
		touchData.firstSwipePos.y /= Screen.height;
		touchData.currentSwipePos = touchData.firstSwipePos;

		GameObject tappedObject = GetTappedGameObject(pos);

		if(tappedObject != null)
		{
			Animal animal = tappedObject.GetComponent<Animal>();
			// The Animal is searched on the hit object, then its parent, then its grandparent. The
			// try block absorbs the exception when the hierarchy is shorter than that.
			if(animal == null && tappedObject.transform.parent != null)
				animal = tappedObject.transform.parent.gameObject.GetComponent<Animal>();

			if(animal == null)
			{
				try
				{
					animal = tappedObject.transform.parent.parent.gameObject.GetComponent<Animal>();
				}
				catch(System.Exception){}
			}

			touchData.animal = animal;
			if(animal != null)
			{
				TapAnimal(animal);
			}
			else
			{
				// Runs only when no Animal was found, starting an AdditionalAction on the object
				// or its parent. touchData.animal stays null, so EndTouch does nothing for this
				// touch.
				AdditionalAction ad = tappedObject.GetComponent<AdditionalAction>();
				if(ad != null)
				{
                    ad.StartAction();
				}
				else if(tappedObject.transform.parent != null)
				{
					ad = tappedObject.transform.parent.gameObject.GetComponent<AdditionalAction>();
					if(ad != null)
					{
                        ad.StartAction();
					}
				}
            }
        }
	}
	
	private void HoldTouch(ref TouchData touchData, Vector2 pos)
	{
		Vector2 normPos = pos;
		normPos.x /= Screen.width;
		normPos.y /= Screen.height;

		touchData.currentSwipePos = normPos;
	}

	private void EndTouch(ref TouchData touchData, Vector2 pos)
	{
		touchData.isSwipeDown = false;

		if(touchData.animal != null)
		{
			touchData.animal.EndAction();
			touchData.animal = null;
		}
	}

	/// <summary>
	/// Wraps value into [start, end). For 370 in -180 to 180: width is 360, offset is 550,
	/// floor(550/360) is 1, 550 - 360 = 190, and adding -180 gives 10.
	/// </summary>
	float normalise(float value, float start, float end) {
		float width       = end - start;
		float offsetValue = value - start; 
		return (offsetValue - (Mathf.Floor (offsetValue / width) * width)) + start;
		// + start to reset back to start of original range
	}

	/// <summary>
	/// Centres the wrap range on the curve's last key value. With 90, the result lies in [-90,
	/// 270). The curve needs at least one key.
	/// </summary>
	float NormilizeByCurve(float v, ref AnimationCurve curve)
	{
		float rot = curve.keys[curve.length - 1].value;

		return normalise(v, rot - 180, rot + 180);
	}

}
