/*
 * Main-menu level that sets the fade plane instantly on every start and runs FadeOut only on the
 * first start, tracked by a static flag that outlives scene loads.
 */
using UnityEngine;


public class MainMenuLevel : Level 
{
    public MainMenuHelper mainMenuHelper;

    static bool isFirstStart = true;

    public override void OnStartLevel()
    {
        Singleton<GameController>.Instance.fadePlane.FadeInInstantly();

        if (isFirstStart)
        {
            Singleton<GameController>.Instance.fadePlane.FadeOut();
            isFirstStart = false;
        }
    }

    public void LoadSound()
    {
    }
}
