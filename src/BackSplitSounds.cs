/*
 * Keeps a small set of looping ambient sounds playing from a clip pool on AudioSources added to
 * this object. Build creates maxAllowedSounds sources once and routes them to the environment
 * mixer group. It then stops the sources beyond the sounds count and restarts the first sounds
 * ones, each with a random clip and a random start delay. Calling Build again reshuffles the clips
 * without adding sources.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackSplitSounds : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] soundsPool;
    [SerializeField]
    public int sounds = 3; // max sounds per scene

    [SerializeField]
    private int maxAllowedSounds = 5;
    [SerializeField]
    private int maxAudioChainlength = 5;
    [SerializeField]
    private Vector2 delayRange = new Vector2(1f, 3f);

    class AudioChain
    {
        public AudioSource audioSource;
        public int chainID = 0;
        public float delay = 0f;

        public float volumeByDuration = 0.9f;
        public int chainLenght = 3;

        public AudioChain(AudioSource audioSource)
        {
            this.audioSource = audioSource;
        }
    }

    private List<AudioChain> soundSources = new List<AudioChain>();

    void Start()
    {
        Build();
    }

    public void Build()
    {
        if (soundSources.Count == 0)
        {
            for (int i = 0; i < maxAllowedSounds; i++)
            {
                AudioSource aSource = gameObject.AddComponent<AudioSource>();

                soundSources.Add(new AudioChain(aSource));

                Singleton<SoundController>.Instance.SetToEnvMixerGroup(aSource);
            }
        }

        // Only the first sounds entries play; the remaining sources are silenced.
        for (int i = sounds; i < soundSources.Count; ++i)
            soundSources[i].audioSource.Stop();

        for (int i = 0; i < sounds; i++)
        {
            PlaySound(i);
        }
    }

    void PlaySound(int index)
    {
        AudioChain source = soundSources[index];
        source.audioSource.Stop();

        AudioClip oldClip = source.audioSource.clip;
        int indexSoundNew = Random.Range(0, soundsPool.Length);
        // Avoids repeating the previous clip by stepping to the next index, wrapping to 0: with a
        // pool of 3, a random 2 that matches the old clip becomes 3 and then 0.
        if(soundsPool[indexSoundNew] == oldClip)
        {
            indexSoundNew++;
        }

        if (indexSoundNew >= soundsPool.Length)
            indexSoundNew = 0;

        // The float overload of Random.Range includes both ends of delayRange.
        source.delay = Random.Range(delayRange.x, delayRange.y);
        source.chainID = 0;
        // The integer overload excludes the upper bound, so the chain length falls between 1 and
        // maxAudioChainlength - 1.
        source.chainLenght = Random.Range(1, maxAudioChainlength);
        AudioClip backSound = soundsPool[indexSoundNew];
        source.audioSource.clip = backSound;
        source.audioSource.PlayDelayed(source.delay);
        source.audioSource.loop = true;
    }

    void Update()
    {
    }
}
