/*
 * Drives a radial-fill Image from the public value field every frame. The fill follows value, and
 * the tint moves from start to end.
 */
using UnityEngine;
using UnityEngine.UI;

public class BindCircleForImage : MonoBehaviour 
{
	[SerializeField]
	private Image CircleImage;
	[SerializeField]
	private Color start;
	[SerializeField]
	private Color end;

	[SerializeField]
	public float value;

	// Use this for initialization
	void Start () 
	{
		CircleImage.type = Image.Type.Filled;
		CircleImage.fillMethod = Image.FillMethod.Radial360;
		CircleImage.fillOrigin = 0;
	}

	public void ClearPause()
	{
		value = 0f;
		// The 0.001 floor keeps a sliver of the ring visible at value 0. Color.Lerp clamps value
		// to the 0–1 range.
		CircleImage.fillAmount = Mathf.Max(value, 0.001f);
		CircleImage.color = Color.Lerp( start, end, value );
	}
	
	// Update is called once per frame
	void Update () 
	{
		CircleImage.fillAmount = Mathf.Max(value, 0.001f);
		CircleImage.color = Color.Lerp( start, end, value );
	}
}
