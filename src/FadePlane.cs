/*
 * Fades a coloured sprite or UI image over the screen and runs an optional callback when the fade
 * ends. FadeIn raises alpha from 0 to full, FadeOut lowers it from full to 0, and FadeInOut chains
 * the two. Update advances time each frame, and UseBlendFactor turns progress into alpha. Starting
 * a fade replaces any pending callback. With blocking on, FadeIn also disables the current
 * EventSystem until a fade completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FadePlane : MonoBehaviour
{	
	[SerializeField]
	private float fadeDuration = 0.3f;
	[SerializeField]
	private Color fadeColor;
	[SerializeField]
    private bool isEventSystemBlocking = true;
	[SerializeField]
	private float fadeAlphaFactor = 1;

	public delegate void FadeCallback();

    FadeCallback fadeCallback;
	float time;
	SpriteRenderer spriteRenderer;
	Image imageRenderer;
	/// <summary>
	/// 1 while fading in or held opaque after a fade-in, and -1 while fading out. It is 0 before
	/// any fade and after a fade-out or a fade-in/out finishes.
	/// </summary>
	int fadeState;
    public bool IsFaded
    {
        get {
            return (fadeState != 0);
        }
    }

    bool isFadeInOut = false;
    EventSystem currentEventSystem;
    
    void Awake( )
	{
		spriteRenderer = GetComponent< SpriteRenderer >( );
		imageRenderer = GetComponent< Image >( );
	}
	
	public void FadeIn( FadeCallback fadeCallback = null)
	{
		// Cancels a FadeOut scheduled by FadeOutDelayed so it cannot cut into this fade.
		CancelInvoke( );

        if( this.isEventSystemBlocking )
        {
            currentEventSystem = EventSystem.current;
            if( currentEventSystem != null )
            {
                currentEventSystem.enabled = false;
            }
        }
		if( this.fadeCallback != null )
		{
			Debug.LogError( "Call FadeIn, but fadeCallback not called yet" );
		}
		this.fadeCallback = fadeCallback;
		
		gameObject.SetActive( true );
		time = 0;
		fadeState = 1;
		isFadeInOut = false;
		
		UseBlendFactor( 0 );
	}

	public void FadeInInstantly()
	{
		fadeCallback = null;
		gameObject.SetActive( true );
		fadeState = 1;

		UseBlendFactor( 1 );
		// Time already equals the duration, so the next Update sees progress 1 and completes at
		// once.
		time = fadeDuration;
		isFadeInOut = false;
	}
		
	public void FadeOut( )
	{
		FadeOut( null );
	}
	
	public void FadeOut( FadeCallback fadeCallback )
	{
		CancelInvoke( );
		
		if( this.fadeCallback != null )
		{
			Debug.LogError( "Call FadeIn, but fadeCallback not called yet" );
		}
		this.fadeCallback = fadeCallback;
		
		gameObject.SetActive( true );
		time = 0;
		fadeState = -1;
		isFadeInOut = false;
		
		UseBlendFactor( 0 );
	} 

	public void FadeInOut( FadeCallback fadeCallback = null )
    { 
        FadeIn(fadeCallback);
        // Set after FadeIn, because FadeIn resets the flag to false.
        isFadeInOut = true;
    }

    public void FadeOutDelayed(float delay)
    {
           CancelInvoke();
           // Drops any earlier delayed call before scheduling the new one.
           Invoke("FadeOut", delay);
    }

	void UseBlendFactor( float factor )
	{
		if( spriteRenderer != null )
		{
			// Fading in, alpha is the factor; fading out, it is 1 minus the factor, both scaled by
			// fadeAlphaFactor. For example, factor 0.25 with fadeAlphaFactor 1 gives 0.25 in and
			// 0.75 out.
			spriteRenderer.material.color = new Color( fadeColor.r, fadeColor.g, fadeColor.b, fadeAlphaFactor * ( ( fadeState > 0 ) ? factor : ( 1 - factor ) ) );
		}
		else if( imageRenderer != null )
		{
			imageRenderer.color = new Color( fadeColor.r, fadeColor.g, fadeColor.b, fadeAlphaFactor * ( ( fadeState > 0 ) ? factor : ( 1 - factor ) ) );
		}
	}
	
	void Update()
	{
		if( fadeState == 0 )
		{
			return;
		}
		else
		{
			time += Time.deltaTime;
			// Progress is elapsed time over duration, e.g. 0.15 s into a 0.3 s fade gives 0.5. It
			// is clamped to 1 so the final alpha is exact.
			float blendFactor = time / fadeDuration;
			if( blendFactor >= 1 )
			{
				blendFactor = 1;
			}
			
			UseBlendFactor( blendFactor );
			
			if( blendFactor == 1 )
            {
                if (this.isEventSystemBlocking && currentEventSystem != null)
                {
                    currentEventSystem.enabled = true;
                }

				// The callback is cleared before it runs, so a callback that starts another fade
				// does not hit the pending-callback error.
				FadeCallback fc = fadeCallback;
                fadeCallback = null;

				// For FadeInOut, the callback runs while the screen is fully covered, after the
				// fade-out has started. A finished plain fade-out hides the plane, and a finished
				// fade-in leaves it opaque.
				if (isFadeInOut)
				{
					isFadeInOut = false;
                    fadeState = 0;
					FadeOut();
				}
				else if (fadeState == -1)
				{
                    fadeState = 0;
					gameObject.SetActive(false);
				}

				if( fc != null )
				{
					fc();
				}
            }
		}
	}
}
