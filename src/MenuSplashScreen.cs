/*
 * Scales an Image every frame so it covers the whole screen at its original aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSplashScreen : MonoBehaviour
{
	[SerializeField]
	private Sprite iosTexture;

	private Image image;

	void Awake()
	 {
	        image = GetComponent<Image>();
		updateScale();
	}

    protected virtual void updateScale()
    {
		float sx = Screen.width  / image.rectTransform.sizeDelta.x;
		float sy = Screen.height / image.rectTransform.sizeDelta.y;
		// The larger ratio fills both axes. For example, a 1000x500 image on a 1920x1080 screen
		// gives sx 1.92 and sy 2.16, so the scale is 2.16.
		float scale = (sx > sy) ? sx : sy;
		
		image.rectTransform.localScale = new Vector3( scale, scale, 1 );
    }

    void Update()
    {
        updateScale();
    }
}
