/*
 * Plays a particle system and a sound while every animal in the list runs the named animation, and
 * stops both when any does not. Update compares this with the cached state and acts only on a
 * change.
 */
using UnityEngine;

public class heartparticles : MonoBehaviour {

    [SerializeField]
    string action = "Action2";
    [SerializeField]
    private Animal[] animals;
    ParticleSystem ps;

    [SerializeField]
    private AudioSourceWithBlend togetherSound;
    private AudioClip togetherAudioClip;

    /// <summary>
    /// Starts true, so if not all animals run the action on the first frame, the effect is stopped
    /// and the sound faded. With an empty list, isEnable stays true and nothing ever starts.
    /// </summary>
    private bool isHeartEnableCached = true;

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        if (togetherSound != null)
        {
            // The clip is taken once from the blend source so it can be replayed on each start.
            togetherAudioClip = togetherSound.otherSource.clip;
        }
    }

	// Update is called once per frame
    void Update()
    {
        bool isEnable = true;

        foreach (Animal animal in animals)
        {
            if (!animal.isAnimRunning(action))
            {
                isEnable = false;
                break;
            }
        }

        if (isHeartEnableCached != isEnable)
        {
            if (isEnable)
            {
                if (ps != null)
                {
                    ps.Play();
                }

                if (togetherSound != null)
                {
                    togetherSound.PlayNextSound(togetherAudioClip, 0.0f, true, 0.3f, 1f, 0f);
                }
            }
            else
            {
                if (ps != null)
                {
                    ps.Stop();
                }

                if (togetherSound != null)
                {
                    togetherSound.FadeOut(1f);
                }
            }

            isHeartEnableCached = isEnable;
        }
    }
}
