/*
 * While a puzzle part is locked, this floats the part, or this object when no part is found, along
 * looping x, y and angle curves with a borrowed material. Once the part reports unlocked, it eases
 * the part back and removes itself. Start swaps in flyMat, and the original material is restored
 * just before destruction.
 */
using UnityEngine;

public class UnlockedPuzzleAnim : MonoBehaviour
{
	public float lerp = 0.2f;
	public AnimationCurve xCurve;
	public AnimationCurve yCurve;
	public AnimationCurve aCurve;
	public float angleSpeed = 5f;
	public float angleRate = 5f;
	public float zPos;
	public Material flyMat;

	private bool _isRunning = true;
	public bool isRunning {
		get {
			return _isRunning;
		}
		set {
			_isRunning = value;
			if (_isRunning) {
				ps.Play ();
			} else {
				ps.Stop ();
			}
		}
	}
	float time = 0f;
	Vector3 dP;
	Vector3 dA;
	float _angleSpeed;
	float _angleRate;
	Transform managedObj;
	ParticleSystem ps;
	PuzzlePart pp;
	Material defaultMat;
	MeshRenderer mr;
	void Start ()
	{
		ps = GetComponentInChildren<ParticleSystem> ();
		pp = GetComponent<PuzzlePart> ();
		if (pp == null) {
			pp = transform.parent.GetComponent<PuzzlePart> ();
		}
		if (pp != null) {
			mr = pp.GetComponent<MeshRenderer> ();
			defaultMat = mr.material;
			mr.material = flyMat;
			mr.material.mainTexture = defaultMat.mainTexture;
			mr.material.SetFloat ("_Hue", 1.34f);
		}
		managedObj = pp == null ? transform : pp.transform;
		dP = transform.position;
		dA = transform.eulerAngles;
		// A random start time keeps several of these animations out of step.
		time = Random.Range (0f, 100f);
	}

	void Update ()
	{
		time += Time.deltaTime;
		if (isRunning) {
			if (pp != null && pp.isUnlocked) {
				// Once the part is unlocked, the particles stop and the fade branch runs from the
				// next frame.
				isRunning = false;
			}
		} else {
			zPos = Mathf.Lerp (zPos, 0f, 0.1f);
			// lerp loses 20% of itself per frame (0.2, 0.16, 0.128 and so on) and falls under 0.01
			// after 14 frames. At that point the material is restored and only this object is
			// destroyed.
			lerp = Mathf.Lerp (lerp, 0f, 0.2f);
			mr.material.color = Color.Lerp (mr.material.color, Color.white, 0.1f);
			mr.material.SetFloat ("_Hue", Mathf.Lerp (mr.material.GetFloat ("_Hue"), 0f, 0.1f));
			if (lerp < 0.01f) {
				mr.material = defaultMat;
				Destroy (gameObject);
			}
		}
		// Each curve loops by wrapping time at its last key's time.
		float x = xCurve.Evaluate (time % xCurve.keys [xCurve.length - 1].time);
		float y = yCurve.Evaluate (time % yCurve.keys [yCurve.length - 1].time);
		float a = aCurve.Evaluate (time * _angleSpeed % aCurve.keys [aCurve.length - 1].time) * _angleRate;
		// Angle rate and speed ramp up from 0 by 0.01 per frame to their public caps, so the
		// wobble grows in gently.
		_angleRate = Mathf.Clamp (_angleRate + 0.01f, 0f, angleRate);
		_angleSpeed = Mathf.Clamp (_angleSpeed + 0.01f, 0f, angleSpeed);
		Vector3 pos = dP + new Vector3 (x, y, 0f);
		Vector3 dif = dA + new Vector3 (0.1f * a, -a, a);
		managedObj.position = Vector3.Lerp (managedObj.position, pos, lerp);
		Vector3 localPos = managedObj.localPosition;
		// z is forced to zPos in local space after the xy blend.
		localPos.z = zPos;
		managedObj.localPosition = localPos;
		managedObj.rotation = Quaternion.LerpUnclamped (managedObj.rotation, Quaternion.Euler (dif), lerp);
	}
}
