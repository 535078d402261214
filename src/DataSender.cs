/*
 * Captures what a camera sees into a texture, blends a scaled watermark into its upper-right area,
 * saves the result as a PNG and opens the Android share chooser with the image and a text. The
 * same Android intent pattern opens the store page and a Facebook page. PreMakeScreenShoot renders
 * into renderTexure and remembers it in lastPreMakeRenderTex, which GetScreenshot reads at the end
 * of the frame inside SendTWMess. Each action stores a ConfirmReturn and a start time, and
 * OnApplicationPause later decides success or cancel from how long the app stayed in the
 * background.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class DataSender : MonoBehaviour
{

    /// <summary>
    /// Falls back to the Camera on this object when none is set in the inspector;
    /// PreMakeScreenShoot needs one.
    /// </summary>
    void Awake()
    {
        if (this._camera == null)
            this._camera = base.GetComponent<Camera>();
    }

    /// <summary>
    /// Buffers are sized to the screen at start; after a size change, the newRenderTex or
    /// newScreenTex flags are needed to rebuild them.
    /// </summary>
    void Start()
    {
        if (this.renderTexure == null)
        {
            this.renderTexure = new RenderTexture(Screen.width, Screen.height, 24);
        }

        if (this.screenShot == null)
            this.screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

    }
    public Texture2D watermark;

    public RenderTexture lastPreMakeRenderTex;

    /// <summary>
    /// Renders the camera into renderTexure, then resets the camera to draw on screen. With
    /// newRenderTex, the old texture is destroyed and a new one is made at the current screen size.
    /// </summary>
    public void PreMakeScreenShoot(bool newRenderTex = false)
    {
        if (newRenderTex)
        {
            if (renderTexure != null)
                Destroy(renderTexure);
            renderTexure = new RenderTexture(Screen.width, Screen.height, 24);
        }
        else if (this.renderTexure == null)
        {
            this.renderTexure = new RenderTexture(Screen.width, Screen.height, 24);
        }
        this._camera.targetTexture = renderTexure;
        this._camera.Render();
        this._camera.targetTexture = null;
        lastPreMakeRenderTex = renderTexure;
    }

    public delegate void ConfirmReturn (bool isSucceed);

    protected ConfirmReturn _confirmReturn;

    /// <summary>
    /// Order matters: the camera is rendered now, and the coroutine reads that texture after the
    /// frame ends. The premake here always reuses the existing render texture; newScreenTex only
    /// rebuilds the Texture2D.
    /// </summary>
    public void ShareToTwitter(string text, ConfirmReturn confirmReturn = null, bool newScreenTex = false)
    {
        this._confirmReturn = confirmReturn;
        this.shareStart = DateTime.Now;
        _text = text;
        this.PreMakeScreenShoot();
        StartCoroutine(SendTWMess(newScreenTex));
    }

    /// <summary>
    /// Opens the store page for androidId through an ACTION_VIEW intent; the stored callback is
    /// resolved later by OnApplicationPause, not here.
    /// </summary>
    public void RateTheGame(ConfirmReturn confirmReturn = null)
    {
        this._confirmReturn = confirmReturn;
        this.shareStart = DateTime.Now;
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=" + this.androidId);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));
        intentObject.Call<AndroidJavaObject>("setData", uriObject);


        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    public void FaceBookLikePage(ConfirmReturn confirmReturn = null)
    {
        this._confirmReturn = confirmReturn;
        this.shareStart = DateTime.Now;
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", faceBookPage);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));
        intentObject.Call<AndroidJavaObject>("setData", uriObject);


        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    /// <summary>
    /// Saves the capture to ScreenShotName, replacing any earlier file. It then sends an
    /// ACTION_SEND intent through a chooser, with the text as subject and body and the file as
    /// stream. lastPreMakeRenderTex is cleared so a later GetScreenshot uses renderTexure directly.
    /// </summary>
    IEnumerator SendTWMess(bool newScreenTex)
    {
        yield return new WaitForEndOfFrame();
        var screenShot = GetScreenshot(newScreenTex);
        lastPreMakeRenderTex = null;
        byte[] screenshot = screenShot.EncodeToPNG();
        string filename = ScreenShotName();
        System.IO.File.WriteAllBytes(filename, screenshot);


        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file:///" + filename);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), _text);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), _text);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/*");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject intChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "share via");
        currentActivity.Call("startActivity", intChooser);


    }


    /// <summary>
    /// Both events fire the callback once and clear it, so later pauses do nothing.
    /// </summary>
    void ShareCancelEvent()
    {
        if (_confirmReturn != null)
        {
            _confirmReturn(false);
            _confirmReturn = null;
        }
    }
    void ShareSucseesEvent(string type)
    {
        if (_confirmReturn != null)
        {
            _confirmReturn(true);
            _confirmReturn = null;
        }

    }

    /// <summary>
    /// Seconds the app must stay in the background after a share or page open for it to count as
    /// success.
    /// </summary>
    [SerializeField]
    private int confirmSucceedThresholdSec = 2;
    DateTime shareStart;
    private void OnApplicationFocus(bool isFocus)
    {
    }
    /// <summary>
    /// Pausing restarts the clock, so only time spent away counts. On resume, gaps of 100 ms or
    /// less are ignored and the callback stays pending; longer gaps are compared with
    /// confirmSucceedThresholdSec. Example with 2: returning after 5 s gives success, after 1 s
    /// gives cancel.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        Debug.Log("OnApplicationPause : " + (DateTime.Now - shareStart) + " c=" + (_confirmReturn != null ? _confirmReturn.ToString() : "null"));
        if (_confirmReturn != null)
        {
            var time = DateTime.Now - shareStart;
            if (!isPause)
            {
                if (time > new TimeSpan(0, 0, 0, 0, 100))
                {
                    Debug.Log("DataSender isPause : " + isPause + " time : " + time);
                    if (time > new TimeSpan(0, 0, confirmSucceedThresholdSec))
                    {
                        ShareSucseesEvent("androis_share");
                    }
                    else
                    {
                        ShareCancelEvent();
                    }
                }
            }
            else
            {
                shareStart = DateTime.Now;

            }
        }

    }




    public string ScreenShotName()
    {
        return "" + Application.persistentDataPath + "/screen.png";
    }

    /// <summary>
    /// Reads the screen-sized area from the premade render texture when one is set, otherwise from
    /// renderTexure. newScreenTex destroys and recreates the target Texture2D, for example after
    /// the screen size changes.
    /// </summary>
    public Texture2D GetScreenshot(bool newScreenTex)
    {
        if (lastPreMakeRenderTex != null)
        {
            renderTexure = lastPreMakeRenderTex;
        }

        RenderTexture.active = renderTexure;
        if (newScreenTex)
        {
            if (screenShot != null)
                Destroy(screenShot);
            screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        }

        if (screenShot == null)
            screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();

        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        if (watermark != null)
        {
            // Copies the asset; the copy is what gets scaled and blended.
            var watermNow = Instantiate(watermark);


            if (Screen.width > Screen.height)
            {
                // Scales to fit the screen, then to a fraction of that: 1/3.5 in landscape, 1/2.75
                // in portrait. Example: a 1920x1080 screen and a 400x200 watermark give factor
                // min(4.8, 5.4) = 4.8 and a size of 548x274.
                float resizeFactorWatermark = Mathf.Min((float)Screen.width / watermNow.width, (float)Screen.height / watermNow.height);
                TextureScale.Bilinear(
                    watermNow,
                    (int)(watermNow.width * resizeFactorWatermark / 3.5f),
                    (int)(watermNow.height * resizeFactorWatermark / 3.5f));
            }
            else
            {
                float resizeFactorWatermark = Mathf.Min((float)Screen.width / watermNow.width, (float)Screen.height / watermNow.height);
                TextureScale.Bilinear(
                    watermNow,
                    (int)(watermNow.width * resizeFactorWatermark / 2.75f),
                    (int)(watermNow.height * resizeFactorWatermark / 2.75f));
            }

            // Texture y grows upward, so this places the mark top-right. x is at least half the
            // width plus 55, but pushed right until the mark touches the edge; y is capped so the
            // top stays on screen. Continuing the example: x = max(1015, 1372) = 1372 and y =
            // min(868, 806) = 806.
            Vector2 watPos = new Vector2(Mathf.Max(screenShot.width / 2f + 55f, (float)screenShot.width - watermNow.width),
                Mathf.Min(1.1f * screenShot.height / 2f + watermNow.height, (float)screenShot.height - watermNow.height));

            for (int i = 0; i < watermNow.width; i++)
            {
                for (int j = 0; j < watermNow.height; j++)
                {
                    var watPix = watermNow.GetPixel(i, j);
                    var scrPix = screenShot.GetPixel(i + (int)watPos.x, j + (int)watPos.y);
                    // Fully transparent pixels are skipped; the rest blend at 85% of their alpha,
                    // so alpha 1 gives 0.85 watermark and 0.15 screenshot.
                    if (watPix.a != 0)
                    {
                        watPix.a *= 0.85f;
                        watPix.r = watPix.r * watPix.a + scrPix.r * (1 - watPix.a);
                        watPix.g = watPix.g * watPix.a + scrPix.g * (1 - watPix.a);
                        watPix.b = watPix.b * watPix.a + scrPix.b * (1 - watPix.a);
                        screenShot.SetPixel(i + (int)watPos.x, j + (int)watPos.y, watPix);
                    }


                }
            }
            // Uploads the blended pixels; later captures reuse this same texture object.
            screenShot.Apply();
            Destroy(watermNow);


        }
        return screenShot;
    }
    private string _text = string.Empty;


    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private RenderTexture renderTexure;

    [SerializeField]
    private Texture2D screenShot;

    [SerializeField]
    private string faceBookPage;
    [SerializeField]
    private string androidId;
    [SerializeField]
    private string iosID;
}
