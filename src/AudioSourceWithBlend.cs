/*
 * Crossfades between two AudioSources that swap roles: a new clip starts on otherSource while
 * Update lerps mainSource down and otherSource up, then the two are swapped once main is nearly
 * silent. It also supports a fade-out of both sources, a duration after which it fades itself out,
 * and a delay-keyed queue of sounds that start as a shared timer passes each delay. The component
 * disables itself when idle, and PlayNextSound and FadeOut enable it again. Blend speeds are
 * scaled by the frame rate as factor times deltaTime times 60.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class AudioSourceWithBlend : MonoBehaviour
{
    [SerializeField]
    public AudioSource mainSource;
    [SerializeField]
    public AudioSource otherSource;

    [SerializeField]
    private AudioMixerGroup outPutMixer;

    private float cacheDelay = 0;
    public float blendFactor = 0.15f;

    private float queueSoundTime = 0;

    /// <summary>
    /// The comparer never reports equality, so two queued sounds with the same delay are both kept
    /// instead of raising a duplicate-key error.
    /// </summary>
    SortedList<float, SoundController.SoundInfo> queueSounds = new SortedList<float, SoundController.SoundInfo>(Comparer<float>.Create((a, b) => a > b ? 1 : -1));
    private float blendOut = 1f;
    private float maxVolume = 1f;

    private bool isFadeOut = false;
    private float blendFix;

    private float playTime;
    private float duration;

    /// <summary>
    /// True when either source has a clip that is playing or has not advanced past time zero; this
    /// also counts a clip still waiting on PlayDelayed.
    /// </summary>
    public bool isSoundPlayed
    {
        get
        {
            return ((mainSource.clip != null && (mainSource.time <= 0 || mainSource.isPlaying)) ||
                (otherSource.clip != null && (otherSource.time <= 0 || otherSource.isPlaying)));
        }
    }

    void Awake()
    {
        otherSource.loop = mainSource.loop = true;
        mainSource.outputAudioMixerGroup = outPutMixer;
        otherSource.outputAudioMixerGroup = outPutMixer;
    }

    public void StopAudio()
    {
        cacheDelay = 0;
        enabled = false;
        otherSource.Stop();
        mainSource.Stop();
    }

    /// <summary>
    /// A positive argument scales blendFactor directly. Otherwise the blend value last passed to
    /// PlayNextSound is used: for example, blendFactor 0.15 with 2 gives 0.3.
    /// </summary>
    public void FadeOut(float fadeOutBlend = -1)
    {
        if (fadeOutBlend > 0)
            blendFix = blendFactor * fadeOutBlend;
        else
            blendFix = blendFactor * blendOut;

        enabled = true;
        cacheDelay = 0;
        isFadeOut = true;
    }

    public void PlayNextSound(AudioClip nextSound, float delay, bool isLoop, float blend = 1, float blendIn = 1, float duration = 0)
    {
        this.duration = duration;

        playTime = 0;
        isFadeOut = false;
        // A non-negative blend crossfades the new clip in on otherSource. If main is not playing,
        // the volumes are reset so that other fades in from zero. A negative blend replaces the
        // main clip without any crossfade.
        if (blend >= 0)
        {
            if (!mainSource.isPlaying)
            {
                mainSource.volume = maxVolume;
                otherSource.volume = 0;
            }
            otherSource.clip = nextSound;
            otherSource.loop = isLoop;
            otherSource.PlayDelayed(delay);
            cacheDelay = delay;
            enabled = true;
        }
        else
        {
            mainSource.clip = nextSound;
            mainSource.loop = isLoop;
            mainSource.PlayDelayed(delay);

            enabled = true;
        }

        this.blendOut = blend;
        // blendIn sets how fast this crossfade runs, while blend is kept for a later FadeOut(-1).
        this.blendFix = blendFactor * blendIn;
    }

    public void SetPointerOnTimeLine(float timePoint)
    {
        // Clamped just below the clip length so the position stays inside the clip; otherSource
        // must already have a clip.
        otherSource.time = Mathf.Min(otherSource.clip.length - 0.001f, timePoint);
    }

    public void ClearQueueSound()
    {
        queueSoundTime = 0f;
        queueSounds.Clear();
    }

    public void PlayQueueSound(AudioClip nextSound, float delay, bool isLoop, float blend = 1, float blendIn = 1, float duration = 0)
    {
        // The delay key is measured on queueSoundTime, which only advances while the queue is
        // non-empty and is reset by ClearQueueSound.
        queueSounds.Add(delay,new SoundController.SoundInfo(nextSound, string.Empty, 0, blend, blendIn, isLoop, delay, false, duration));
    }

    void Update()
    {
        // Setting duration to -1 after it expires stops this check and lets the self-disable test
        // below pass.
        if(duration > 0)
        {
            playTime += Time.deltaTime;
            if (playTime >= duration)
            {
                duration = -1;
                playTime = 0;

                FadeOut(-1);
            }
        }

        if(queueSounds.Count > 0)
        {
            queueSoundTime += Time.deltaTime;
            // At most one queued sound starts per frame.
            if(queueSoundTime >= queueSounds.Values[0].delay)
            {
                SoundController.SoundInfo soundInfo = queueSounds.Values[0];
                queueSounds.RemoveAt(0);
                PlayNextSound(soundInfo.audioClip, 0, soundInfo.isloop, soundInfo.blend, soundInfo.blendIn, soundInfo.duration);
            }
        }

        if (isFadeOut)
        {
            // Each step moves the volume a fraction blendFix*dt*60 toward zero; at 60 fps with
            // blendFix 0.15, each frame removes 15% of the remaining volume.
            mainSource.volume = Mathf.Lerp(mainSource.volume, 0, blendFix * Time.deltaTime * 60);
            otherSource.volume = Mathf.Lerp(otherSource.volume, 0, blendFix * Time.deltaTime * 60);

            // Once both volumes are near silence, the sources stop and other's clip, position and
            // loop move onto main, so the state survives with other cleared.
            if (mainSource.volume <= 0.05f && otherSource.volume <= 0.05f)
            {
                mainSource.volume = 0;
                otherSource.volume = 0;
                isFadeOut = false;
                mainSource.Stop();
                otherSource.Stop();
                mainSource.clip = otherSource.clip;
                mainSource.time = otherSource.time;
                mainSource.loop = otherSource.loop;
                otherSource.clip = null;
                enabled = false;
            }
        }
        else if (otherSource != null && otherSource.clip != null)
        {
            cacheDelay -= Time.deltaTime;
            if (cacheDelay < 0)
                cacheDelay = 0;

            mainSource.volume = Mathf.Lerp(mainSource.volume, 0, blendFix * Time.deltaTime * 60);
            otherSource.volume = Mathf.Lerp(otherSource.volume, maxVolume, blendFix * Time.deltaTime * 60);

            // At this threshold the fading-in source becomes main at full volume and the old one
            // is stopped and cleared. The component stays enabled only while a duration timer or
            // queued sounds remain.
            if (mainSource.volume <= 0.075f)
            {
                AudioSource temp = mainSource;
                mainSource = otherSource;
                otherSource = temp;
                mainSource.volume = maxVolume;
                otherSource.volume = 0;
                otherSource.Stop();
                otherSource.clip = null;
                enabled = duration > 0 || queueSounds.Count > 0;
            }
        }
    }
}
