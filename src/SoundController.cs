/*
 * Loads per-animal sound tables from XML, returns randomly chosen clips for an animal's animation,
 * and controls mixer volumes and background music. ReloadXML parses the base file and optional
 * scene files into soundsByAnimal, keyed by the XML root child name and then by animation name,
 * and GetSounds reads that table. ReloadAllSoundsFromDisk swaps clips in the same SoundInfo
 * objects for .wav files read from pathToSoundFolder, counting pending loads in debugCount.
 * EndLoadCheck polls that counter before asking every Animal to reload. The volume methods write
 * exposed mixer parameters and PlayerPrefs under the same keys, and Update crossfades
 * EnvNextSource into EnvSource.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class SoundController : Singleton<SoundController> {

	[SerializeField] private AudioMixerGroup GuiMixer;
	[SerializeField] private AudioMixerGroup EnvMixer;
	[SerializeField] private AudioMixerGroup AnimalMixer;

	[SerializeField] private AudioMixer mainMixer;

	[SerializeField] private AudioSource GuiSource;
	[SerializeField] private AudioSource EnvSource;

	[SerializeField] private AudioSource EnvNextSource;
	[SerializeField] private AudioSource AnimalSource;

	[SerializeField] private AudioSourceWithBlend audioSourceWithBlendPrefab;
	[SerializeField] private AudioMultiSourceWithBlend multiSourceWithBlendPrefab;

	[SerializeField] private AudioClip clickSound;

	/// <summary>
	/// Cache of Resources clips keyed by "Sounds/" plus name and suffix. A missing clip is stored
	/// as null, so later lookups for it skip Resources.Load but still log the error.
	/// </summary>
	private Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Scene names already passed to ReloadXML, stored with their "_" prefix, so each scene file is
	/// parsed at most once.
	/// </summary>
	private Dictionary<string, string> loadedScenes = new Dictionary<string, string>();

	[SerializeField] public bool isUseDebugSoundSet = false;

	private int soundSet = 0;

	public int SoundSet
	{
		get
		{
			return soundSet;
		}
	}

	public string pathToSoundFolder;

	/// <summary>
	/// Number of disk loads started by loadSound that have not finished yet.
	/// ReloadAllSoundsFromDisk refuses to start while it is above zero.
	/// </summary>
	private int debugCount = 0;

	/// <summary>
	/// Parsed sound table: XML root child name, then animation name, mapped to the clips for that
	/// animation.
	/// </summary>
	private Dictionary<string, GroupSoundData> soundsByAnimal = new Dictionary<string, GroupSoundData>();

	/// <summary>
	/// One playable variant. blendIn starts at -1 so the parser can tell whether BlendIn was
	/// already given when Blend is read. delay comes from the Anim node for plain sounds and from
	/// the SoundPart itself for blend parts.
	/// </summary>
	public class SoundInfo
	{
		public AudioClip audioClip;
		public string myName;
		public int soundSet;
		public float blend;
		public float blendIn = -1;
		public bool isloop;
		public bool isEndOnIdle;
		public float delay;
		public float duration;
		public SoundInfo() { }
		public SoundInfo(AudioClip audioClip, string myName, int soundSet, float blend, float blendIn, 
			bool isloop, float delay, bool isEndOnIdle, float duration)
		{
			this.audioClip = audioClip;
			this.myName = myName;
			this.soundSet = soundSet;
			this.blend = blend;
			this.blendIn = blendIn;
			this.isloop = isloop;
			this.delay = delay;
			this.isEndOnIdle = isEndOnIdle;
			this.duration = duration;
		}
	}

	public class GroupSoundData
	{
		public Dictionary<string, GroupAnimSoundData> sounds = new Dictionary<string, GroupAnimSoundData>();

		/// <summary>
		/// soundsByAnim holds alternatives, and only one of them is picked. queueByAnim holds one
		/// list per SoundPart, and one entry is picked from each list, so several parts can play
		/// for one animation.
		/// </summary>
		public class GroupAnimSoundData
		{
			public float queueDelay = 0;
			public List<SoundInfo> soundsByAnim = new List<SoundInfo>();
			public List<List<SoundInfo>> queueByAnim = new List<List<SoundInfo>>();
		}
	}

	// Singleton method
	public override void AfterInitInstance() {
	}


	void Awake(){
		// Set before InitInstance so the folder is known for any later ReloadAllSoundsFromDisk
		// call. It points into the data folder, not into Resources.
		pathToSoundFolder = Application.dataPath + "/Sounds/";
        InitInstance();
    }

	/// <summary>
	/// Null reads "Sounds/Sound". A name such as "Forest" reads "Sounds/Sound_Forest", at most once
	/// per session. An empty string reads the base file again without being tracked. Each root
	/// child replaces any earlier group of the same name, so a scene file overrides whole groups
	/// rather than merging animations into them.
	/// </summary>
	public void ReloadXML(string sceneName = null)
	{
		if (sceneName == null)
		{
			sceneName = string.Empty;
		}
		else if(sceneName != string.Empty)
		{
			sceneName = "_" + sceneName;
			if(loadedScenes.ContainsKey(sceneName))
			{
				return;
			}
			loadedScenes.Add(sceneName, sceneName);
		}

		string xml = Utils.ReadFile("Sounds/Sound" + sceneName, true, ".xml");

		NanoXMLDocument doc = new NanoXMLDocument(xml);
		foreach(NanoXMLNode n1 in doc.RootNode.SubNodes)
		{
			GroupSoundData groupData = new GroupSoundData();

			foreach(NanoXMLNode n2 in n1.SubNodes)
			{
				if(n2.Name == "Sound") 
				{
					int startSufix = -1;
					int endSufix = -1;

					bool tightSufix = false;

					SoundInfo soundInfo = new SoundInfo();

					foreach(NanoXMLAttribute attrib in n2.Attributes)
					{
						if(attrib.Name == "Name")
						{
							soundInfo.myName = attrib.Value;
						}
						else if(attrib.Name == "SoundSet")
						{
							soundInfo.soundSet = int.Parse (attrib.Value);
						}
						else if(attrib.Name == "Loop")
						{
							soundInfo.isloop = attrib.Value == "1" ? true : false;
						}
						else if(attrib.Name == "Blend")
						{
							// Blend fills blendIn only while it is still -1, so an explicit
							// BlendIn wins whichever order the two attributes appear in.
							soundInfo.blend = float.Parse(attrib.Value, CultureInfo.InvariantCulture);
							if(soundInfo.blendIn == -1f)
								soundInfo.blendIn = soundInfo.blend;
						}
						else if(attrib.Name == "BlendIn")
						{
							soundInfo.blendIn = float.Parse(attrib.Value, CultureInfo.InvariantCulture);
						}
						else if(attrib.Name == "Duration")
						{
							soundInfo.duration = float.Parse(attrib.Value, CultureInfo.InvariantCulture);
						}
						else if(attrib.Name == "EndOnIdle")
						{
							soundInfo.isEndOnIdle = attrib.Value == "1" ? true : false;
						}
						else if(attrib.Name == "Sufix")
						{
							// "Sufix" is a range "start-end". A one-digit start such as "3-12"
							// gives unpadded suffixes 3 to 12. A two-digit start such as "03-12"
							// zero-pads 3 to 9 as 03 to 09. Without the attribute both ends stay
							// -1, and the loop below runs once with no suffix.
							string[] ss = attrib.Value.Split(new char[]{'-'});

							if(ss[0].Length == 1)
							{
								tightSufix = true;
							}

							startSufix = int.Parse(ss[0]);
							endSufix = int.Parse(ss[1]);
						}
					}

					foreach(NanoXMLNode n3 in n2.SubNodes)
					{
						if(n3.Name == "Anim")
						{
							GroupSoundData.GroupAnimSoundData groupAnimSoundData = null;

							string animName = n3.GetAttribute("Name").Value;

							// Delay is read per Anim node, so the same Sound can be attached to
							// several animations with different delays.
							float fTime = float.Parse(n3.GetAttribute("Delay").Value, CultureInfo.InvariantCulture);

							if(!groupData.sounds.TryGetValue(animName, out groupAnimSoundData))
							{
								groupAnimSoundData = new GroupSoundData.GroupAnimSoundData();
								groupData.sounds.Add(animName, groupAnimSoundData);
							}

							// Adds one SoundInfo per suffix to the animation's alternatives. For
							// example, Name "Bark" with Sufix "01-03" adds Bark01, Bark02 and
							// Bark03.
							for(int i = startSufix; i <= endSufix; i++)
							{
								string suf = i == -1 ? string.Empty :
									i <= 9 && !tightSufix ? "0" + i.ToString() : i.ToString();

								string clipName = "Sounds/" + soundInfo.myName + suf;

								AudioClip ac = null;
								if(!loadedClips.TryGetValue(clipName, out ac))
								{
									ac = Resources.Load<AudioClip>("Sounds/" + soundInfo.myName + suf);
									loadedClips[clipName] = ac;
								}

								if(ac == null) {
									Debug.LogError("audio source [Sounds/" + soundInfo.myName + suf + ".wav] not found");
								}

								groupAnimSoundData.soundsByAnim.Add(
									new SoundInfo(ac, soundInfo.myName + suf, soundInfo.soundSet, soundInfo.blend, soundInfo.blendIn,
										soundInfo.isloop, fTime, soundInfo.isEndOnIdle, soundInfo.duration));
							}
						}
					}
				}
				else if(n2.Name == "SoundBlend")
				{
					string animName = n2.GetAttribute("Name").Value;
					GroupSoundData.GroupAnimSoundData groupAnimSoundData = null;

					if(!groupData.sounds.TryGetValue(animName, out groupAnimSoundData))
					{
						groupAnimSoundData = new GroupSoundData.GroupAnimSoundData();
						groupData.sounds.Add(animName, groupAnimSoundData);
					}

					// TimeShift is optional, and queueDelay stays 0 when it is absent. When
					// several SoundBlend nodes share an animation, the last TimeShift read wins.
					NanoXMLAttribute timeShiftAttr = n2.GetAttribute("TimeShift");
					if(timeShiftAttr != null)
					{
						groupAnimSoundData.queueDelay = float.Parse(timeShiftAttr.Value, CultureInfo.InvariantCulture);
					}

					foreach(NanoXMLNode n3 in n2.SubNodes)
					{
						if(n3.Name == "SoundPart")
						{
							bool tightSufix = false;
							int startSufix = -1;
							int endSufix = -1;

							SoundInfo soundInfo = new SoundInfo();

							foreach(NanoXMLAttribute attrib in n3.Attributes)
							{
								if(attrib.Name == "Name")
								{
									soundInfo.myName = attrib.Value;
								}
								else if(attrib.Name == "SoundSet")
								{
									soundInfo.soundSet = int.Parse (attrib.Value);
								}
								else if(attrib.Name == "Loop")
								{
									soundInfo.isloop = attrib.Value == "1" ? true : false;
								}
								else if(attrib.Name == "Blend")
								{
									soundInfo.blend = float.Parse(attrib.Value, CultureInfo.InvariantCulture);
									if(soundInfo.blendIn == -1f)
										soundInfo.blendIn = soundInfo.blend;
								}
								else if(attrib.Name == "BlendIn")
								{
									soundInfo.blendIn = float.Parse(attrib.Value, CultureInfo.InvariantCulture);
								}
								else if(attrib.Name == "Delay")
								{
									soundInfo.delay = float.Parse(attrib.Value, CultureInfo.InvariantCulture);
								}
								else if(attrib.Name == "Duration")
								{
									soundInfo.duration = float.Parse(attrib.Value, CultureInfo.InvariantCulture);
								}
								else if(attrib.Name == "EndOnIdle")
								{
									soundInfo.isEndOnIdle = attrib.Value == "1" ? true : false;
								}
								else if(attrib.Name == "Sufix")
								{
									string[] ss = attrib.Value.Split(new char[]{'-'});

									if(ss[0].Length == 1)
									{
										tightSufix = true;
									}

									startSufix = int.Parse(ss[0]);
									endSufix = int.Parse(ss[1]);
								}
							}

							// The list is added even if every clip fails to load, so each
							// SoundPart contributes one queue slot. These clips bypass the
							// loadedClips cache.
							List<SoundInfo> assimilationSoundList = new List<SoundInfo>();
							groupAnimSoundData.queueByAnim.Add(assimilationSoundList);

							for(int i = startSufix; i <= endSufix; i++)
							{
								string suf = i == -1 ? string.Empty :
									i <= 9 && !tightSufix ? "0" + i.ToString() : i.ToString();

								AudioClip ac = Resources.Load<AudioClip>("Sounds/" + soundInfo.myName + suf);

								if(ac == null) {
									Debug.LogError("audio source [Sounds/" + soundInfo.myName + suf + ".wav] not found");
								}

								assimilationSoundList.Add(
									new SoundInfo(ac, soundInfo.myName + suf, soundInfo.soundSet, soundInfo.blend, soundInfo.blendIn,
										soundInfo.isloop, soundInfo.delay, soundInfo.isEndOnIdle, soundInfo.duration));
							}
						}
					}
				}
			}

			// Indexer assignment, so a later file replaces the group instead of throwing on a
			// duplicate key.
			soundsByAnimal[n1.Name] = groupData;
		}
	}

	/// <summary>
	/// Starts one coroutine per SoundInfo, queued parts included, then polls EndLoadCheck every 0.1
	/// s. A call while debugCount is above zero only logs a message.
	/// </summary>
	public void ReloadAllSoundsFromDisk()
	{
		if(debugCount <= 0)
		{

			foreach(var transgroup in soundsByAnimal)
			{
				foreach(var sound in transgroup.Value.sounds)
				{
					foreach(var s1 in sound.Value.soundsByAnim)
					{
						StartCoroutine("loadSound", s1);
					}

					foreach(var queue in sound.Value.queueByAnim)
					{
						foreach(var queuedSound in queue)
						{
							StartCoroutine("loadSound", queuedSound);
						}
					}
				}
			}

			// Cancelling first keeps a single polling loop across repeated calls.
			CancelInvoke("EndLoadCheck");
			InvokeRepeating("EndLoadCheck", 0.1f, 0.1f);
		}
		else
		{
			DebugConsole.Log("SOUNDS STILL LOADING. WHAIT...", "error");
		}
	}

	/// <summary>
	/// Once no loads remain, stops polling and makes every Animal in the scene reload its sounds.
	/// With nothing pending this happens on the first tick.
	/// </summary>
	void EndLoadCheck()
	{
		if (debugCount <= 0)
		{
			debugCount = 0;
			CancelInvoke("EndLoadCheck");

			DebugConsole.Log("SOUNDS OR SOUNDSET LOADED. YOU CAN TRY IT", "warning");

			Animal[] animals = FindObjectsOfType<Animal>();
			foreach (Animal animal in animals)
			{
				animal.ReLoadAllSound();
			}
		}
	}

	IEnumerator loadSound(SoundInfo sInfo)
	{
		debugCount++;

		// The disk file is myName, including its suffix, plus ".wav" under pathToSoundFolder.
		string url = "file:///" + pathToSoundFolder + sInfo.myName + ".wav";
		WWW www = new WWW(url);
		yield return www;

		if(www.error != null)
		{
			Debug.Log(www.error);
			DebugConsole.Log("SOUNDS ERROR : " + www.error, "error");
		}

		// Decremented on success and on failure alike, so a broken file cannot stall EndLoadCheck.
		// On failure the existing audioClip is kept.
		debugCount--;

		if(www.error == null)
			sInfo.audioClip = www.GetAudioClip(false, true);
		www.Dispose();
	}

	public bool HaveSounds(string animalName)
	{
		return soundsByAnimal.ContainsKey(animalName);
	}

	/// <summary>
	/// Returns one random alternative for the animation, or null when the animal, the animation or
	/// its alternatives are missing. Random.Range with ints excludes the upper bound, so every
	/// index from 0 to Count-1 can be picked.
	/// </summary>
	public SoundInfo GetSounds(string animalName, string animationName)
	{
		SoundInfo soundInfo = null;
		Dictionary<string, GroupSoundData.GroupAnimSoundData> transSound = null;
		GroupSoundData grSound = null;
		GroupSoundData.GroupAnimSoundData animSounds = null;
		if(soundsByAnimal.TryGetValue(animalName, out grSound))
		{
			transSound = grSound.sounds;
			if(transSound.TryGetValue(animationName, out animSounds))
			{
				if(animSounds.soundsByAnim.Count > 0)
				{
					soundInfo = animSounds.soundsByAnim[ Random.Range(0, animSounds.soundsByAnim.Count) ];
				}
			}
		}

		return soundInfo;
	}

	/// <summary>
	/// Besides the random alternative, adds one random variant from each SoundPart list to
	/// queueSound and reports TimeShift through queueDelay, which is 0 when nothing matches.
	/// queueSound is not cleared, so entries already in it are sorted together with the new ones.
	/// </summary>
	public SoundInfo GetSounds(string animalName, string animationName, ref List<SoundInfo> queueSound, out float queueDelay)
	{
		queueDelay = 0;

		SoundInfo soundInfo = null;
		Dictionary<string, GroupSoundData.GroupAnimSoundData> transSound = null;
		GroupSoundData grSound = null;
		GroupSoundData.GroupAnimSoundData animSounds = null;
		if(soundsByAnimal.TryGetValue(animalName, out grSound))
		{
			transSound = grSound.sounds;
			if(transSound.TryGetValue(animationName, out animSounds))
			{
				queueDelay = animSounds.queueDelay;
				if(animSounds.soundsByAnim.Count > 0)
				{
					soundInfo = animSounds.soundsByAnim[ Random.Range(0, animSounds.soundsByAnim.Count) ];
				}

				for(int i = 0; i < animSounds.queueByAnim.Count; i++)
				{
					List<SoundInfo> queueList = animSounds.queueByAnim[i];
					SoundInfo soundQueue = queueList[ Random.Range(0, queueList.Count) ];
					queueSound.Add(soundQueue);
				}

				// Sorts ascending by delay, so parts with delays 0.5, 0.1 and 0.3 come out as 0.1,
				// 0.3, 0.5. List.Sort is unstable, so parts with equal delays may swap.
				queueSound.Sort((a, b) => {
					if(a.delay > b.delay) return 1;
					else if(a.delay < b.delay) return -1;
					return 0;
				});
			}
		}

		return soundInfo;
	}

	/// <summary>
	/// Runs EndLoadCheck after updating soundSet, so every Animal reloads its sounds when no disk
	/// loads are pending.
	/// </summary>
	public void SetNextSoundSet()
	{
        if(++soundSet == 1)
        {
            soundSet = 0;
        }
		EndLoadCheck();
	}

    void Start()
    {
        // Applies the levels saved in PlayerPrefs at startup.
        TurnOnVolume();
    }

	public void PlayClick()
	{
		GuiSource.clip = clickSound;
		GuiSource.Play();
	}

    /// <summary>
    /// Without blend, the clip replaces EnvSource at once. With blend, it starts on EnvNextSource
    /// and Update crossfades it in.
    /// </summary>
    public void SwitchBackground(AudioClip backgroundClip, bool blend = false)
    {
        if(blend)
        {
            EnvNextSource.clip = backgroundClip;
            EnvNextSource.Play();
        }
        else
        {
            EnvSource.clip = backgroundClip;
            EnvSource.Play();
        }
    }

    /// <summary>
    /// The value goes to the exposed mixer parameter and is saved under the same key, which
    /// TurnOnVolume, TurnOnSound and Mute read back.
    /// </summary>
    public void SetGUIPower(float power)
    {
        mainMixer.SetFloat("GUIVol", power);
        PlayerPrefs.SetFloat("GUIVol", power);
    }

    public void SetEnvPower(float power)
    {
        mainMixer.SetFloat("EnvVol", power);
        PlayerPrefs.SetFloat("EnvVol", power);
    }

    public void SetAnimalPower(float power)
    {
        mainMixer.SetFloat("AnimalVol", power);
        PlayerPrefs.SetFloat("AnimalVol", power);
    }

    public void SetToGuiMixerGroup(AudioSource audio)
    {
        audio.outputAudioMixerGroup = GuiMixer;
    }

	public void SetToEnvMixerGroup(AudioSource audio)
	{
		audio.outputAudioMixerGroup = EnvMixer;
	}

	public void SetToAnimalMixerGroup(AudioSource audio)
	{
		audio.outputAudioMixerGroup = AnimalMixer;
	}

	/// <summary>
	/// Returns null when no prefab is assigned. Both inner sources are routed to the animal group
	/// so SetAnimalPower controls them. SetParent with false keeps the prefab's local position,
	/// rotation and scale under tr.
	/// </summary>
	public AudioSourceWithBlend GenAudioSourceWithBlend(Transform tr)
	{
		if(audioSourceWithBlendPrefab == null) return null;
		AudioSourceWithBlend audioSourceWithBlend = Instantiate<AudioSourceWithBlend>(audioSourceWithBlendPrefab);
		SetToAnimalMixerGroup(audioSourceWithBlend.mainSource);
		SetToAnimalMixerGroup(audioSourceWithBlend.otherSource);
		audioSourceWithBlend.transform.SetParent(tr, false);
		return audioSourceWithBlend;
	}

	/// <summary>
	/// Only instantiates and parents the prefab. Unlike GenAudioSourceWithBlend, it routes no mixer
	/// group.
	/// </summary>
	public AudioMultiSourceWithBlend GenMultiAudioSourceWithBlend(Transform tr)
	{
		if(multiSourceWithBlendPrefab == null) return null;
		AudioMultiSourceWithBlend audioMultiSourceWithBlend = Instantiate<AudioMultiSourceWithBlend>(multiSourceWithBlendPrefab);
		audioMultiSourceWithBlend.transform.SetParent(tr, false);
		return audioMultiSourceWithBlend;
	}

    /// <summary>
    /// Silences all three groups with -255 on the mixer's decibel scale and leaves PlayerPrefs
    /// untouched.
    /// </summary>
    public void TurnOffVolume()
    {
        if(mainMixer != null)
        {
            mainMixer.SetFloat("GUIVol", -255);
            mainMixer.SetFloat("AnimalVol", -255);
            mainMixer.SetFloat("EnvVol", -255);
        }
    }

	/// <summary>
	/// Defaults when nothing is saved are 0 for GUI and animal, and -8 for environment.
	/// </summary>
	public void TurnOnVolume()
	{
		if(mainMixer != null)
		{
			mainMixer.SetFloat("GUIVol", PlayerPrefs.GetFloat("GUIVol", 0));
			mainMixer.SetFloat("AnimalVol", PlayerPrefs.GetFloat("AnimalVol", 0));
			mainMixer.SetFloat("EnvVol", PlayerPrefs.GetFloat("EnvVol", -8));
		}
	}

	/// <summary>
	/// Unlike TurnOffVolume, this leaves the environment group playing.
	/// </summary>
	public void TurnOffSound()
	{
		if(mainMixer != null)
		{
			mainMixer.SetFloat("GUIVol", -255);
			mainMixer.SetFloat("AnimalVol", -255);
		}
	}

	public void TurnOnSound()
	{
		if(mainMixer != null)
		{
			mainMixer.SetFloat("GUIVol", PlayerPrefs.GetFloat("GUIVol", 0));
			mainMixer.SetFloat("AnimalVol", PlayerPrefs.GetFloat("AnimalVol", 0));
		}
	}

	bool isMute = false;
	float savedGuiVol, savedAnimalVol, savedEnvVol;

	/// <summary>
	/// Saved levels come from PlayerPrefs, not from the mixer, so UnMute restores the stored
	/// settings. isMute makes repeated calls do nothing, so the saved values are not overwritten.
	/// </summary>
	public void Mute()
	{
		if(isMute) return;
		isMute = true;

		savedGuiVol = PlayerPrefs.GetFloat("GUIVol", 0);
		savedAnimalVol = PlayerPrefs.GetFloat("AnimalVol", 0);
		savedEnvVol = PlayerPrefs.GetFloat("EnvVol", -8);

		mainMixer.SetFloat("GUIVol", -255);
		mainMixer.SetFloat("AnimalVol", -255);
		mainMixer.SetFloat("EnvVol", -255);
	}

	public void UnMute()
	{
		if(!isMute) return;
		isMute = false;

		mainMixer.SetFloat("GUIVol", savedGuiVol);
		mainMixer.SetFloat("AnimalVol", savedAnimalVol);
		mainMixer.SetFloat("EnvVol", savedEnvVol);
	}

    /// <summary>
    /// The crossfade runs while EnvNextSource holds a clip. The factor 0.15 * deltaTime * 60 is
    /// 0.15 per frame at 60 fps, so EnvSource falls 1, 0.85, 0.72 and so on, dropping below 0.1
    /// after about 15 frames. EnvSource then takes the new clip at the same playback time and full
    /// volume, and clearing EnvNextSource.clip ends the fade.
    /// </summary>
    void Update()
    {
        if(EnvNextSource != null && EnvNextSource.clip != null)
        {
            EnvSource.volume = Mathf.Lerp(EnvSource.volume, 0, 0.15f * Time.deltaTime * 60);
            EnvNextSource.volume = Mathf.Lerp(EnvNextSource.volume, 1, 0.15f * Time.deltaTime * 60);
            if(EnvSource.volume <= 0.1f)
            {
                EnvSource.volume = 1;
                EnvNextSource.volume = 0;
                EnvSource.clip = EnvNextSource.clip;
                EnvSource.time = EnvNextSource.time;
                EnvSource.Play();
                EnvNextSource.clip = null;
            }
        }
    }
}
