/*
 * Moves one fish back and forth in a band and makes it bolt when startled. Update advances
 * currentPoint along direct by speed plus stress and adds a sine bob for the shown position. When
 * the fish reaches or passes cachedDestinationPoint, Update asks GenDestinationPoint for a new
 * one. ScareMe, TryToScaredFish and StartAction raise stress or set a flee point, and the stress
 * then rises briefly and decays.
 */
using System;
using UnityEngine;

public class Fish : AdditionalAction
{
	private void Awake()
	{
		// Clamps the width range to the x that GetTapOnPlane gives for the screen's far corner on
		// this z plane, plus 0.3 and capped at 3.2. For example, a corner at 2.5 turns the range
		// (-3, 3) into (-2.8, 2.8).
		TapController instance = Singleton<TapController>.Instance;
		Vector2 whrPoint = new Vector2(Screen.width, Screen.height);
		Vector3 planeNormal = new Vector3(0f, 0f, -1f);
		Vector3 tapOnPlane = instance.GetTapOnPlane(whrPoint, planeNormal, base.transform.position.z);
		tapOnPlane.x += 0.3f;
		if (tapOnPlane.x > 3.2f)
		{
			tapOnPlane.x = 3.2f;
		}
		this.swimingWidhtRange = new Vector2(Mathf.Clamp(this.swimingWidhtRange.x, -tapOnPlane.x, this.swimingWidhtRange.y), Mathf.Clamp(this.swimingWidhtRange.y, this.swimingWidhtRange.x, tapOnPlane.x));
		this.currentPoint = (this.cachedDestinationPoint = base.transform.position);
		this.time = UnityEngine.Random.Range(0f, 360f);
		this.GenDestinationPoint(false);
		this.fishPool.AddFishToPool(this);
		// A positive x scale gives prevDirect -1, so the first heading matches the sprite. The
		// swim clip starts at a random point so the fish don't move in step.
		this.prevDirect = -(int)Mathf.Sign(base.transform.localScale.x);
		this.myAnimator.Play("Swim", 0, UnityEngine.Random.Range(0f, 1f));
	}

	private void Start()
	{
		base.CancelInvoke();
	}

	public override void StartAction()
	{
		this.GenDestinationPoint(true);
		this.ScareMe();
		base.StartAction();
		// The action is started and ended at once, so a tap only gives a new destination and a
		// burst of stress.
		this.EndAction();
	}

	public override void EndAction()
	{
		base.EndAction();
	}

	public void GenDestinationPoint(bool sameDirect = false)
	{
		// Takes a step of 0.35 to 0.5 in the current heading, using prevDirect when direct.x is
		// zero. A step past either width limit is replaced by one in the other direction.
		// Resetting actionTime restarts the turn-around delay in Update.
		this.cachedDestinationPoint.x = this.currentPoint.x + UnityEngine.Random.Range(0.35f, 0.5f) * ((this.direct.x <= 0f) ? ((this.direct.x >= 0f) ? this.prevDirect : -1f) : 1f);
		this.cachedDestinationPoint.y = this.currentPoint.y + UnityEngine.Random.Range(-0.2f, 0.2f);
		if (this.cachedDestinationPoint.x > this.swimingWidhtRange.y)
		{
			this.cachedDestinationPoint.x = this.currentPoint.x - UnityEngine.Random.Range(0.35f, 0.5f);
			this.prevDirect = -1;
		}
		else if (this.cachedDestinationPoint.x < this.swimingWidhtRange.x)
		{
			this.cachedDestinationPoint.x = this.currentPoint.x + UnityEngine.Random.Range(0.35f, 0.5f);
			this.prevDirect = 1;
		}
		this.ClampToBorder(ref this.cachedDestinationPoint);
		this.direct = this.cachedDestinationPoint - this.currentPoint;
		this.direct.Normalize();
		this.isScared = false;
		this.actionTime = 0f;
	}

	public void StressUpFish()
	{
		this.stress += this.stressLerp * Time.deltaTime * 10f;
		if (this.stress > this.maxStress)
		{
			this.stress = this.maxStress;
		}
	}

	public void StressDownFish()
	{
		this.stress = Mathf.Lerp(this.stress, 0f, 0.1f * Time.deltaTime * 60f);
	}

	public void TryToScaredFish(Vector2 pos, float involveDst, float saveDst, bool ignoreY = false)
	{
		Vector2 position = base.transform.position;
		Vector2 offset = position - pos;
		// With ignoreY, only horizontal distance counts, and an involveDst of -1 affects the fish
		// at any distance.
		float distance = (!ignoreY) ? offset.magnitude : Mathf.Abs(offset.x);
		offset.x /= distance;
		offset.y /= distance;
		if (distance < involveDst || involveDst == -1f)
		{
			float x;
			if (pos.x > position.x)
			{
				x = base.transform.position.x - saveDst;
				this.prevDirect = 1;
			}
			else
			{
				x = base.transform.position.x + saveDst;
				this.prevDirect = -1;
			}
			this.cachedDestinationPoint.x = x;
			this.cachedDestinationPoint.y = this.currentPoint.y;
			this.ClampToBigBorder(ref this.cachedDestinationPoint);
			this.direct = this.cachedDestinationPoint - this.currentPoint;
			this.direct.Normalize();
			// Stress is reset and then raised by ScareMe. Starting scaredTime at -0.5 makes the
			// rise last stresedTime plus half a second, which is 1 second with the defaults.
			this.stress = 0f;
			this.ScareMe();
			this.scaredTime = -0.5f;
		}
	}

	public void ScareMe()
	{
		this.stress += this.stressLerp * 10f;
		this.scaredTime = 0f;
		this.isScared = true;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		Crocodile crocodile = other.GetComponent<Crocodile>();
		if (crocodile != null)
		{
			crocodile.SkareFish(this);
		}
		Duck duck = other.GetComponent<Duck>();
		if (duck != null)
		{
			duck.SkareFish(this);
		}
	}

	private void ClampToBorder(ref Vector3 p)
	{
		p.x = Mathf.Clamp(p.x, this.swimingWidhtRange.x, this.swimingWidhtRange.y);
		// The height range is stored top first, so its y is the lower bound; the defaults keep y
		// between -1.35 and -0.1.
		float min = this.swimingHeightRange.y;
		float max = this.swimingHeightRange.x;
		p.y = Mathf.Clamp(p.y, min, max);
	}

	private void ClampToBigBorder(ref Vector3 p)
	{
		p.x = Mathf.Clamp(p.x, this.swimingWidhtRange.x, this.swimingWidhtRange.y);
		float min = this.swimingHeightRange.y;
		float max = this.swimingHeightRange.x;
		p.y = Mathf.Clamp(p.y, min, max);
	}

	private void Update()
	{
		this.time += Time.deltaTime;
		this.actionTime += Time.deltaTime;
		this.speed = Mathf.Lerp(this.speed, this.speedlimmit, this.speedLerp * Time.deltaTime * 60f);
		// The bob's amplitude grows with speed plus stress, so a scared fish sways more.
		float bob = (1f + 2f * (this.speed + this.stress)) * this.wavePower * Mathf.Sin(this.time);
		this.currentPoint.x = this.currentPoint.x + this.speedMultiplier.x * this.direct.x * (this.speed + this.stress) * Time.deltaTime * 60f;
		this.currentPoint.y = this.currentPoint.y + this.speedMultiplier.y * this.direct.y * (this.speed + this.stress) * Time.deltaTime * 60f;
		this.myAnimator.SetFloat("speed", 1f + (this.speed + this.stress) * this.animSpeedFactorScale);
		if (this.isScared)
		{
			this.scaredTime += Time.deltaTime;
			// Stress climbs for stresedTime seconds and then eases down. Meanwhile a fast shake
			// scaled by stress is added into currentPoint itself.
			if (this.scaredTime < this.stresedTime)
			{
				this.StressUpFish();
			}
			else
			{
				this.StressDownFish();
			}
			this.currentPoint.y = this.currentPoint.y + this.stresUpDownPower * this.stress * Mathf.Sin(this.scaredTime * this.stresUpDownPower2);
		}
		else
		{
			this.StressDownFish();
		}
		Vector3 position = this.currentPoint;
		position.y += bob;
		base.transform.position = position;
		Vector2 toDestination = this.cachedDestinationPoint - this.currentPoint;
		// A new leg starts once the fish is within 0.1 horizontally. After actionBlockDelay it
		// also starts once the target lies behind the heading.
		if (Mathf.Abs(toDestination.x) <= 0.1f || (this.actionTime >= this.actionBlockDelay && Mathf.Sign(this.direct.x) != Mathf.Sign(toDestination.x)))
		{
			this.GenDestinationPoint(false);
		}
	}

	[SerializeField]
	private Animator myAnimator;

	[SerializeField]
	private FishPool fishPool;

	private float actionTime;

	private float time;

	[SerializeField]
	private float speedlimmit = 0.1f;

	private Vector3 direct;

	private Vector3 currentPoint;

	[SerializeField]
	private float speedLerp = 0.025f;

	[SerializeField]
	private float animSpeedFactorScale = 2f;

	private float speed;

	[SerializeField]
	private Vector2 speedMultiplier = new Vector2(1f, 0.1f);

	private Vector3 cachedDestinationPoint;

	[SerializeField]
	private float wavePower = 1f;

	[SerializeField]
	private Vector2 swimingWidhtRange = new Vector2(-3f, 3f);

	[SerializeField]
	private Vector2 swimingHeightRange = new Vector2(-0.1f, -1.35f);

	private float stress;

	[SerializeField]
	private float stressLerp = 0.005f;

	[SerializeField]
	private float maxStress = 1f;

	private float scaredTime;

	[SerializeField]
	private float stresedTime = 0.5f;

	[SerializeField]
	private float actionBlockDelay = 0.5f;

	[SerializeField]
	private float stresUpDownPower = 10f;

	[SerializeField]
	private float stresUpDownPower2 = 10f;

	private bool isScared;

	private int prevDirect;
}
