/*
 * Drives one small flier that hovers above a cow, pesters its head or tail now and then, and darts
 * off when shooed. Every flier registers in the cow's shared elephans collection, and new targets
 * are spaced from the other fliers' pointTo. Update moves currentPoint by a decaying push and,
 * while the base action runs, toward pointTo, then adds a hover wave to get the shown position.
 * The public methods only set a target or a push and leave all motion to Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElephanFlyMove : AdditionalAction
{
	private void Awake()
	{
		this.animal = base.GetComponent<Animal>();
		// The index is the count before this flier is added, so fliers get 0, 1, 2 in Awake order,
		// and TryToBotherCow uses it to space them.
		this.index = this.cow.elephans.Count;
		this.cow.elephans.Add(this.animal, this);
		this.flyUpDownPeriod = UnityEngine.Random.Range(0f, 37.699112f);
		this.flySpeed = UnityEngine.Random.Range(this.flySpeed - 0.15f, this.flySpeed + 0.15f);
		Vector3 rndPointTo = this.GetRndPointTo();
		this.currentPoint = rndPointTo;
		this.pointTo = rndPointTo;
		// Picks a random size from 0.95 to 1.225 and a random sign for the z scale, so the flier
		// starts facing either way; dstScale keeps that sign for turning.
		float size = UnityEngine.Random.Range(0.95f, 1.225f);
		this.tmpScale = new Vector3(size, size, size);
		Vector3 startScale = this.tmpScale;
		startScale.z = ((UnityEngine.Random.Range(-1f, 1f) <= 0f) ? -1f : 1f);
		base.transform.localScale = startScale;
		this.nextDstScale = (this.dstScale = Mathf.Sign(base.transform.localScale.z));
	}

	public void TryToFlyAway(bool isHead)
	{
		Vector2 away = base.transform.position;
		float distance = (!isHead) ? (away - this.cow.tailPoint).magnitude : (away - this.cow.headPoint).magnitude;
		// Only a flier within 0.7 of the head or 1.5 of the tail reacts. Its push of 0.05 shrinks
		// by 0.94 each frame in Update, adding about 0.05 / 0.06 ≈ 0.83 to its path in all.
		if (distance < ((!isHead) ? 1.5f : 0.7f))
		{
			Vector2 point = (!isHead) ? this.cow.tailPoint : this.cow.headPoint;
			away -= point;
			away.Normalize();
			this.acceleration = away * 0.05f;
			this.animal.EnableCollider();
			this.RunAwayFromCow();
		}
	}

	protected Vector3 GetRndPointTo()
	{
		Vector3 position = base.transform.position;
		// x is picked on the side of zero opposite the flier, so it crosses over, and y is picked
		// in a thin band at 1.1. Another flier's target closer than 0.35 pushes the pick 0.35 away
		// from it, and the result is then clamped to ±1.85 in x and 1.1 to 1.35 in y.
		Vector2 target = new Vector2((position.x <= 0f) ? UnityEngine.Random.Range(0f, 1.55f) : UnityEngine.Random.Range(-1.55f, 0f), UnityEngine.Random.Range(1.1f, 1.11f));
		foreach (KeyValuePair<Animal, ElephanFlyMove> keyValuePair in this.cow.elephans)
		{
			if (keyValuePair.Key != this.animal)
			{
				Vector2 otherPointTo = keyValuePair.Value.pointTo;
				Vector2 apart = target - otherPointTo;
				float magnitude = apart.magnitude;
				if (magnitude < 0.35f)
				{
					target += apart.normalized * 0.35f;
				}
			}
		}
		target.x = Mathf.Clamp(target.x, -1.85f, 1.85f);
		target.y = Mathf.Clamp(target.y, 1.1f, 1.35f);
		return new Vector3(target.x, target.y, position.z);
	}

	public void TryToBotherCow(bool isHead)
	{
		Vector3 target;
		// Spreads fliers evenly on a circle of radius 0.4: with 4 fliers, index 1 gives angle π/2,
		// so that flier aims 0.4 above the chosen point.
		float fraction = (float)this.index / this.cow.elephans.Count;
		float angle = fraction * 2f * Mathf.PI;
		if (isHead)
		{
			target = new Vector3(this.cow.headPoint.x + 0.4f * Mathf.Cos(angle), this.cow.headPoint.y + 0.4f * Mathf.Sin(angle), 0f);
		}
		else
		{
			target = new Vector3(this.cow.tailPoint.x + 0.4f * Mathf.Cos(angle), this.cow.tailPoint.y + 0.4f * Mathf.Sin(angle), 0f);
		}
		this.pointTo = target;
		this.pointTo.z = base.transform.position.z;
		this.PrepareForMove();
	}

	public void RunAwayFromCow()
	{
		Vector3 position = base.transform.position;
		Vector2 target = new Vector2(UnityEngine.Random.Range(-1.55f, 1.55f), UnityEngine.Random.Range(1.1f, 1.11f));
		foreach (KeyValuePair<Animal, ElephanFlyMove> keyValuePair in this.cow.elephans)
		{
			if (keyValuePair.Key != this.animal)
			{
				Vector2 otherPointTo = keyValuePair.Value.pointTo;
				Vector2 apart = target - otherPointTo;
				float magnitude = apart.magnitude;
				if (magnitude < 0.35f)
				{
					target += apart.normalized * 0.35f;
				}
			}
		}
		target.x = Mathf.Clamp(target.x, -1.85f, 1.85f);
		target.y = Mathf.Clamp(target.y, 1.1f, 1.35f);
		this.pointTo = new Vector3(target.x, target.y, position.z);
		this.PrepareForMove();
	}

	private void FixMoveTo()
	{
		Vector2 target = this.pointTo;
		foreach (KeyValuePair<Animal, ElephanFlyMove> keyValuePair in this.cow.elephans)
		{
			if (keyValuePair.Key != this.animal)
			{
				Vector2 otherPointTo = keyValuePair.Value.pointTo;
				Vector2 apart = target - otherPointTo;
				float magnitude = apart.magnitude;
				if (magnitude < 0.3f)
				{
					apart.Normalize();
					// Two identical targets give a zero vector, which Normalize leaves at zero, so
					// a random direction is used to still part them.
					if (apart.x == 0f && apart.y == 0f)
					{
						apart.x = UnityEngine.Random.Range(-1f, 1f);
						apart.y = UnityEngine.Random.Range(-1f, 1f);
						apart.Normalize();
					}
					target += apart * 0.3f;
				}
			}
		}
		this.pointTo.x = target.x;
		this.pointTo.y = target.y;
	}

	/// <summary>
	/// Flies toward the pointTo the caller already set. StartAction instead picks a random target
	/// and also resets the bother timer. The sound plays only for trips longer than 0.4.
	/// </summary>
	private void PrepareForMove()
	{
		this.animal.RunAnimation("Flying");
		base.StartAction();
		this.direct = this.pointTo - base.transform.position;
		Debug.Log("direct=" + this.direct.magnitude);
		if (this.direct.magnitude > 0.4f)
		{
			this.animal.PlayAudio("FlyTo");
		}
		this.direct.Normalize();
		this.isMoving = true;
	}

	public override void StartAction()
	{
		this.animal.RunAnimation("Flying");
		base.StartAction();
		this.pointTo = this.GetRndPointTo();
		this.direct = this.pointTo - base.transform.position;
		Debug.Log("direct=" + this.direct.magnitude);
		if (this.direct.magnitude > 0.4f)
		{
			this.animal.PlayAudio("FlyTo");
		}
		this.direct.Normalize();
		this.isMoving = true;
		this.timetiks = 0f;
	}

	public override void EndAction()
	{
		base.EndAction();
	}

	private void Update()
	{
		this.timetiks += Time.deltaTime;
		// After flyToBotherDelay seconds, each frame has a 1 in 50 chance to send the flier to the
		// head or the tail.
		if (this.timetiks > this.flyToBotherDelay & UnityEngine.Random.Range(0, 50) == 0)
		{
			this.timetiks = 0f;
			bool isHead = UnityEngine.Random.Range(-1f, 1f) >= 0f;
			this.TryToBotherCow(isHead);
		}
		this.currentPoint.x = this.currentPoint.x + this.acceleration.x;
		this.currentPoint.y = this.currentPoint.y + this.acceleration.y;
		this.acceleration *= 0.94f;
		float magnitude = this.acceleration.magnitude;
		// While the push is still strong, the heading is re-aimed at pointTo so the flight resumes
		// afterwards. Below 0.005 the push is zeroed.
		if (magnitude > 0.005f)
		{
			this.direct = this.pointTo - base.transform.position;
			this.direct.Normalize();
			this.isMoving = true;
		}
		else
		{
			this.acceleration.Set(0f, 0f);
		}
		this.flyUpDownPeriod += this.flySpeed * Time.deltaTime;
		this.tiks++;
		// Every 120 frames a new hover size from 0.075 to 0.15 is eased in. The x wave runs at
		// 0.75 of the y frequency, which traces a loose loop.
		if (this.tiks % 120 == 0)
		{
			this.rndNextFlyUpSize = UnityEngine.Random.Range(0.075f, 0.15f);
		}
		this.flyUpDownSize = Mathf.Lerp(this.flyUpDownSize, this.rndNextFlyUpSize, 0.01f * Time.deltaTime * 60f);
		float y = this.flyUpDownSize * Mathf.Sin(this.flyUpDownPeriod);
		float x = this.flyUpDownSize * Mathf.Sin(this.flyUpDownPeriod * 0.75f);
		Vector3 shownPoint = this.currentPoint;
		shownPoint.y += y;
		shownPoint.x += x;
		base.transform.position = shownPoint;
		// Facing is 1 when heading right and -1 when heading left, and it stays unchanged when
		// direct.x is zero. The z scale eases through zero toward that value and snaps once within
		// 0.1, which shows as a turn.
		float facing = (this.direct.x >= 0f) ? ((this.direct.x <= 0f) ? this.dstScale : 1f) : -1f;
		if (facing != this.dstScale)
		{
			this.dstScale = Mathf.Lerp(this.dstScale, facing, 0.3f * Time.deltaTime * 60f);
			if (Mathf.Abs(this.dstScale - facing) < 0.1f)
			{
				this.dstScale = facing;
			}
			base.transform.localScale = new Vector3(this.tmpScale.x, this.tmpScale.y, this.dstScale * Mathf.Abs(this.tmpScale.z));
		}
		if (this.startAction)
		{
			this.speed = Mathf.Lerp(this.speed, this.maxSpeed, 0.1f * Time.deltaTime * 60f);
			if (this.isMoving)
			{
				this.currentPoint += this.direct * this.speed * Time.deltaTime * 180f;
			}
			else
			{
				this.currentPoint = Vector3.Lerp(this.currentPoint, this.pointTo, 0.1f * Time.deltaTime * 60f);
			}
			Vector2 gap = this.pointTo - this.currentPoint;
			// Arrival means the heading now points past the target or the gap is under 0.01. The
			// isMoving check makes landing and EndAction happen once per trip.
			if (Vector3.Dot(this.direct, this.pointTo - this.currentPoint) < 0f || gap.magnitude < 0.01f)
			{
				if (this.isMoving)
				{
					this.animal.RunAnimation("Landing");
					this.animal.GetComponent<Animator>().SetTrigger("Idle");
					this.isMoving = false;
					this.EndAction();
				}
			}
		}
		else
		{
			this.speed = Mathf.Lerp(this.speed, 0f, 0.1f * Time.deltaTime * 60f);
		}
	}

	public float flyUpDownSize = 0.1f;

	public float rndNextFlyUpSize = 0.1f;

	private float flyUpDownPeriod;

	public Cow cow;

	protected Animal animal;

	protected Vector3 pointTo;

	protected Vector3 currentPoint;

	protected Vector3 direct;

	public float flySpeed = 1f;

	protected float speed;

	public bool isMoving;

	public float flyToBotherDelay = 15f;

	[SerializeField]
	protected float maxSpeed = 0.02f;

	protected float dstScale = 1f;

	protected float nextDstScale = 1f;

	protected Vector3 tmpScale;

	private int index;

	public Vector2 acceleration;

	private int tiks;

	private float timetiks;
}
