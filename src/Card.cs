/*
 * Animates a card's flip and its slide into or out of view each frame. ShowUp and HideUp set a
 * target Y angle that Update eases toward. ShowOnScene lifts the card to height 2 and, after a
 * delay, drops it back and flips it face up, while HideFromScene makes Update carry it away.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
	public bool IsShowUp
	{
		get
		{
			return this.isShowUp;
		}
	}

	private void Awake()
	{
		this.HideUp();
		this.angle = this.toAngle;
	}

	public void ShowUp()
	{
		this.isShowUp = true;
		if (!this.isFixedAngle)
		{
			this.toAngle = 0f;
		}
		this.lerp = 0.1f;
	}

	public void HideUp()
	{
		this.isShowUp = false;
		if (!this.isFixedAngle)
		{
			this.toAngle = 180f;
		}
		this.lerp = 0.1f;
	}

	public void HideFromScene()
	{
		this.isHideFromScene = true;
		this.isShowOnScene = false;
		this.hideTime = 0f;
	}

	public void ShowOnScene(float t)
	{
		this.endPos = base.transform.position;
		this.endPosShifted = this.endPos - new Vector3(0f, 0.15f, 0f);
		base.transform.position = new Vector3(this.endPos.x, 2f, this.endPos.z);
		base.Invoke("_showOnScene", t);
	}

	private void _showOnScene()
	{
		this.hideTime = 0f;
		this.isHideFromScene = false;
		this.isShowOnScene = true;
		this.ShowUp();
	}

	private void Update()
	{
		if (this.isFixedAngle)
		{
			this.toAngle = 0f;
		}
		// The easing factor starts at 0.1 and grows by 0.01 per frame, so a flip from 180 to 0
		// reaches 162 on its first frame and then speeds up until Lerp's clamp at 1 lands it on
		// the target.
		this.angle = Mathf.Lerp(this.angle, this.toAngle, this.lerp);
		this.lerp += 0.01f;
		if (Mathf.Abs(this.angle - this.toAngle) < 1f)
		{
			this.angle = this.toAngle;
		}
		base.transform.localRotation = Quaternion.Euler(new Vector3(0f, this.angle, 0f));
		if (this.isHideFromScene)
		{
			this.hideTime += Time.deltaTime;
			Vector3 position = base.transform.position;
			Vector3 aim = Vector3.Lerp(position - new Vector3(0f, 0.15f, 1f), new Vector3(position.x, 2f, position.z), this.hideTime);
			base.transform.position = Vector3.Lerp(position, aim, this.hideTime);
			return;
		}
		if (this.isShowOnScene)
		{
			this.hideTime += Time.deltaTime;
			Vector3 position = base.transform.position;
			// The aim slides from 0.15 below the resting place up to it within a third of a
			// second, so the card dips slightly and then settles.
			Vector3 aim = Vector3.Lerp(this.endPosShifted, this.endPos, this.hideTime * 3f);
			base.transform.position = Vector3.Lerp(position, aim, this.hideTime);
		}
	}

	public SpriteRenderer backSide;

	public SpriteRenderer frontSide;

	private float angle;

	private float toAngle;

	public bool isFixedAngle;

	protected bool isShowUp;

	protected bool isHideFromScene;

	protected bool isShowOnScene;

	protected float hideTime;

	private Vector3 endPos;

	private Vector3 endPosShifted;

	private float lerp = 0.1f;
}
