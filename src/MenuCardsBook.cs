/*
 * Animates a sprite in a menu book. Once its parent moves left past xTreshold, it waits delay
 * seconds, detaches and drifts off while spinning. On re-enable it returns to its saved parent and
 * local position with its original shader.
 */
using System;
using UnityEngine;

public class MenuCardsBook : MonoBehaviour 
{
	bool isShoot = false;
	Vector3 shootTo = new Vector3(0,0,0);
	Vector3 cashedPos = new Vector3(0,0,0);
	Vector3 direct = new Vector3(0,0,0);
	float time = 0;
	[SerializeField] float delay = 0;
	Transform cachedParent;
	[SerializeField] Shader kidsShader;
	[SerializeField] Shader transparentShader;

	float lerp = 1;
	float lerp2 = 1;
	[SerializeField] float xTreshold = 0.6f;

	bool isSended = false;
	SpriteRenderer _renderer;
	
	bool isReLoad = true;

	void Awake()
	{
		cachedParent = transform.parent;
		isShoot = false;

		cashedPos = transform.localPosition;
		_renderer = GetComponent<SpriteRenderer>();
		_renderer.material.shader = kidsShader;
	}
	void OnEnable()
	{
		isReLoad = true;
		isShoot = false;
		transform.SetParent(cachedParent);

		transform.localPosition = cashedPos;
		isSended = false;
		_renderer = GetComponent<SpriteRenderer>();
		_renderer.material.shader = kidsShader;
	}
	void Shoot()
	{
		isShoot = true;
		Vector3 prevPos = transform.position;
		// SetParent keeps the world position by default, so the card does not jump when it leaves
		// the moving parent.
		transform.SetParent(cachedParent.parent.parent);
		shootTo = transform.position+new Vector3( UnityEngine.Random.Range(0.05f,0.05f),
		                                         UnityEngine.Random.Range(0,0.05f),
		                                         prevPos.z);
		direct = (shootTo - transform.position);
		direct.z = 0;
		direct.Normalize();
		
		lerp = 0;
		lerp2 = UnityEngine.Random.Range(1.75f,2.25f);
		time = 0;
		_renderer.material.shader = transparentShader;
	}
	
	void Update () 
	{
		// After each enable nothing happens until the parent has been past x 1.2, so a parent that
		// starts left of the threshold does not launch the card at once.
		if(isReLoad)
		{
			if(cachedParent.transform.position.x>1.2f)
			{
				isReLoad = false;
			}
			else
			{
				return;
			}
		}

		if(!isSended)
		{
			if(cachedParent.transform.position.x<xTreshold)
			{
				isSended = true;
				Invoke("Shoot", delay);
			}
		}
		if(isShoot)
		{
			time+=Time.deltaTime;
			// Spin speed starts between 1.75 and 2.25 and decays 1% per frame toward zero; drift
			// speed eases toward 0.02, then toward 0.005 after 3 s.
			lerp2 = Mathf.Lerp(lerp2,0,0.01f);
			if(time>3)
			{
				lerp = Mathf.Lerp(lerp,0.005f, 0.075f);
			}
			else
			{
				lerp = Mathf.Lerp(lerp,0.02f, 0.075f);
			}
			transform.position+=direct*Time.deltaTime*lerp;
			transform.Rotate(new Vector3(0,0,-(cachedParent.transform.position.x+1.4f)*lerp2));
		}
	}
}
