/*
 * Plays a delayed queue of sounds across a growable pool of blending sources. PlayNextMultiSource
 * resets a clock to minus the queue delay, starts at once every entry already due, and fades out
 * the remaining pooled sources, marking them free. Update then returns finished sources to the
 * free list, advances the clock, and starts each due entry on a free source or a newly generated
 * one. The queue list passed in is kept by reference and consumed from the front, so entries start
 * in list order and a later entry waits until all earlier ones are due.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioMultiSourceWithBlend : MonoBehaviour
{
    private float soundTime = 0;

    private int usedMixerCount = 0;
    private List<AudioSourceWithBlend> mixers = new List<AudioSourceWithBlend>();
    private List<AudioSourceWithBlend> freeMixers = new List<AudioSourceWithBlend>();
    private List<AudioSourceWithBlend> activeMixers = new List<AudioSourceWithBlend>();
    private List<AudioSourceWithBlend> mixerCached = new List<AudioSourceWithBlend>();

    private List<SoundController.SoundInfo> soundQueueCache = new List<SoundController.SoundInfo>();

    public void PlayNextMultiSource(List<SoundController.SoundInfo> soundQueueCache, float queueDelay)
    {
        this.soundQueueCache = soundQueueCache;

        usedMixerCount = 0;
        // Starting below zero delays every entry by queueDelay: with queueDelay 0.5, an entry with
        // delay 1 starts 1.5 s after this call.
        soundTime = -queueDelay;
        activeMixers.Clear();

        if (soundQueueCache == null)
        {
            this.soundQueueCache = new List<SoundController.SoundInfo>();
            return;
        }

        if (soundQueueCache.Count > 0)
        {
            // This initial pass reuses pooled sources by index rather than taking them from
            // freeMixers.
            while (usedMixerCount < soundQueueCache.Count && soundTime >= soundQueueCache[usedMixerCount].delay)
            {
                AudioSourceWithBlend currentMixer = null;
                if (usedMixerCount >= mixers.Count)
                    currentMixer = AddMixer();
                else
                {
                    currentMixer = mixers[usedMixerCount];
                }

                SoundController.SoundInfo soundInfo = soundQueueCache[usedMixerCount];
                currentMixer.PlayNextSound(soundInfo.audioClip, 0, soundInfo.isloop, soundInfo.blend, soundInfo.blendIn, soundInfo.duration);

                // A positive clock only arises from a negative queueDelay; the new clip is then
                // seeked forward by the time already elapsed.
                if (soundTime > 0)
                    currentMixer.SetPointerOnTimeLine(soundTime);

                activeMixers.Add(currentMixer);
                ++usedMixerCount;
            }
            // The started entries are also removed from the caller's list, because the list is
            // shared.
            soundQueueCache.RemoveRange(0, usedMixerCount);
        }

        freeMixers.Clear();

        // Pooled sources beyond those just used fade at twice the base blend speed and become
        // available for reuse.
        for (int i = usedMixerCount; i < mixers.Count; ++i)
        {
            mixers[i].FadeOut(2f);
            freeMixers.Add(mixers[i]);
        }
    }

    private AudioSourceWithBlend AddMixer()
    {
        AudioSourceWithBlend source = Singleton<SoundController>.Instance.GenAudioSourceWithBlend(transform);
        mixers.Add(source);

        return source;
    }

    void Update()
    {
        // Finished sources are collected first and moved afterwards, because a list cannot be
        // modified while it is being enumerated.
        foreach (AudioSourceWithBlend mixer in activeMixers)
        {
            if (!mixer.isSoundPlayed)
                mixerCached.Add(mixer);
        }

        foreach (AudioSourceWithBlend mixer in mixerCached)
        {
            activeMixers.Remove(mixer);
            freeMixers.Add(mixer);
        }

        mixerCached.Clear();

        soundTime += Time.deltaTime;

        while (soundQueueCache.Count > 0 && soundTime >= soundQueueCache[0].delay)
        {
            AudioSourceWithBlend currentMixer = null;

            // Takes the most recently freed source from the end of the list, which avoids shifting
            // the other elements.
            if (freeMixers.Count > 0)
            {
                currentMixer = freeMixers[freeMixers.Count - 1];
                freeMixers.RemoveAt(freeMixers.Count - 1);
            }
            else
            {
                currentMixer = AddMixer();
            }

            activeMixers.Add(currentMixer);
            SoundController.SoundInfo soundInfo = soundQueueCache[0];
            currentMixer.PlayNextSound(soundInfo.audioClip, 0, soundInfo.isloop, soundInfo.blend, soundInfo.blendIn, soundInfo.duration);

            soundQueueCache.RemoveAt(0);
        }
    }
}
