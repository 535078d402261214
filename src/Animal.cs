/*
 * Drives a tappable animated scene object: a tap picks one trigger parameter of its Animator,
 * fires it, plays the sound bound to that animation and briefly disables the collider so repeat
 * taps are ignored. Awake builds lookup tables from the inspector arrays, resets the triggers and
 * starts idle-sound polling. After that, StartAction leads to RunNextAnimation, which filters
 * candidates through IsLocked and IsCanRelatedRun; RelatedRun then starts partner animals through
 * their RunAnimation. Parameter index 0 serves as the idle trigger. Idle is recognised only by
 * clip names containing "Idle", and trigger names are compared with clip names, so the two must
 * match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Animal : MonoBehaviour
{
    [NonSerialized]
    public float freezeTapTime;

    // Locked anim,  when he playing he can be run only when current animation is Idle type
    [SerializeField]
    private AnimationClip[] lockedClips;

    /// <summary>
    /// Inspector entry that ties one of this animal's clips to clips other animals play with it;
    /// Awake indexes these entries by anim, and related lists the partners.
    /// </summary>
    [Serializable]
    public class AnimRelated
    {
        [Serializable]
        public class AnimalRelatedAnim
        {
            public Animal animal;
            public AnimationClip clip;
        }
        public AnimationClip anim;
        public AnimalRelatedAnim[] related;
    }

    // Related anims
    [SerializeField]
    private AnimRelated[] relatedClips;

    protected Animator myAnimator;

    /// <summary>
    /// Set while this animal plays an animation that a partner started through RunAnimation, or one
    /// that started partners; while it is set and the animal is not idle, RunNextAnimation refuses
    /// to interrupt unless isRelativeInteruption is on. It is cleared when a tap finds the animal
    /// idle.
    /// </summary>
    protected bool isRunWithRelatedAnim;
    
    [SerializeField]
    protected Collider myCollider;

    /// <summary>
    /// Read once in Awake; an index into this array is the animation id held in lastID, and index 0
    /// is treated as the idle trigger.
    /// </summary>
    AnimatorControllerParameter[] animationCParameter;

    private Dictionary<AnimationClip, AnimRelated> animRealted = new Dictionary<AnimationClip, AnimRelated>();

    /// <summary>
    /// Used as a set: each locked clip maps to itself.
    /// </summary>
    private Dictionary<AnimationClip, AnimationClip> animLocked = new Dictionary<AnimationClip, AnimationClip>();

    [SerializeField]
    protected float activateColliderDelay = 0.35f;

    [SerializeField]
    protected bool rndAnimOrder = true;

	[SerializeField]
	protected bool useIdleAsAnimBlend = true;

    [SerializeField]
    protected bool canRunSameAnim;

	[SerializeField]
	protected bool isLocalInteruption;

    [SerializeField]
    protected bool isRelativeInteruption;

    [SerializeField]
    protected string meshName = string.Empty;

    /// <summary>
    /// Serialized, so the inspector value sets where sequential order starts; with 0, the first
    /// sequential pick is id 1.
    /// </summary>
    [SerializeField]
    private int lastID;

    protected AdditionalAction[] additionalActions;

    protected AudioSourceWithBlend audioBlender;
    protected AudioMultiSourceWithBlend audioMultiSourceBlender;

    private List<SoundController.SoundInfo> soundQueueCache = new List<SoundController.SoundInfo>();

    protected SoundController.SoundInfo audioIdleInfo;

    private bool isIdlePlay;

    /// <summary>
    /// Inspector values kept so ReLoadAllSound can restore them after a force-ordered period has
    /// overwritten the live fields.
    /// </summary>
    private bool cached_canRunSameAnim;
    private bool cached_rndAnimOrder;

    /// <summary>
    /// False while ColliderFreeze has the collider disabled, and also when no collider is assigned.
    /// </summary>
    public bool IsTappable { get { return myCollider != null && myCollider.enabled; } }
    public enum StateType { IdleRun }

	void Awake()
    {
		if (myCollider != null)
			myCollider.enabled = true;

        cached_canRunSameAnim = canRunSameAnim;
        cached_rndAnimOrder = rndAnimOrder;
        
        // The Animator may sit on this object or on a child; without one, animationCParameter
        // stays null.
        myAnimator = GetComponent<Animator>();
        if (myAnimator == null)
        	myAnimator = GetComponentInChildren<Animator>();
        
        if (myAnimator != null)
            animationCParameter = myAnimator.parameters;

        additionalActions = GetComponents<AdditionalAction>();
       
        // Duplicate clips in either inspector array make Dictionary.Add throw here.
        if (lockedClips != null)
            foreach (AnimationClip clip in lockedClips)
            {
                if (clip != null)
                    animLocked.Add(clip, clip);
            }
        
        foreach (AnimRelated item in relatedClips)
            if (item.anim != null)
                animRealted.Add(item.anim, item);

        ClearAllTrigers();
        
        // meshName is the key for every SoundController lookup and defaults to the object's name.
        if (meshName == string.Empty)
            meshName = gameObject.name;


        // Blenders are created only when sounds exist for this mesh; otherwise audioBlender stays
        // null, which StopAudio and CheckIdleAudio check for.
        if (Singleton<SoundController>.Instance.HaveSounds(meshName))
        {
            audioBlender = Singleton<SoundController>.Instance.GenAudioSourceWithBlend(transform);
            audioMultiSourceBlender = Singleton<SoundController>.Instance.GenMultiAudioSourceWithBlend(transform);
        }

        // When an idle sound exists, it is polled every 0.05 seconds so it resumes whenever the
        // animal settles back into idle.
        audioIdleInfo = Singleton<SoundController>.Instance.GetSounds(meshName, "Idle");
        if (audioIdleInfo != null)
        {
            isIdlePlay = true;
            InvokeRepeating("CheckIdleAudio", 0.05f, 0.05f);
        }
    }
    
    /// <summary>
    /// Start an action
    /// </summary>
    public virtual bool StartAction()
    {
        // Additional actions start even when no animation could be picked; the return value
        // reports only the animation.
        var isActionRunned = RunNextAnimation();

        foreach (var action in additionalActions)
            action.StartAction();

        return isActionRunned;
    }


    public virtual void EndAction()
    {
        foreach (var action in additionalActions) 
        {
			// Actions flagged NoEndActionOnTapRelease keep running after the tap ends.
			if(!action.NoEndActionOnTapRelease)
            	action.EndAction();
        }
    }

    /// <summary>
    ///  Run next avaliable random animation
    /// </summary>
    public virtual bool RunNextAnimation()
    {
        // Captured before any trigger is set, so currAnimIsChosen compares against what is playing
        // now.
        var clips = myAnimator.GetCurrentAnimatorClipInfo(0);
        var isSameAnimation = false;

        // A busy animal accepts the tap only when interruption is allowed globally or locally. If
        // its current animation is related to another animal, isRelativeInteruption must also be
        // on. isSameAnimation then forces the idle blend below.
        if (IsIdleRunning() == false)
        {
            if (Singleton<PlayerInfo>.Instance.isIdleInterapted || isLocalInteruption)
            {
                if (!isRunWithRelatedAnim || isRelativeInteruption)
                {
                    isSameAnimation = true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
            isRunWithRelatedAnim = false;

        var id = lastID;
        var hasAnim = true;

		// Random picks come from 1 to Length-1, since the int Range excludes its upper bound.
		// Sequential picks step forward and wrap; for example, Length 4 and lastID 3 gives 4,
		// which wraps to 1.
		if (rndAnimOrder == true)
		{  
			id = UnityEngine.Random.Range(1, animationCParameter.Length);
		} 
		else
		{
			id += 1;
			if (id >= animationCParameter.Length)
				id = 1;
		}

        // Walks forward past locked ids, ids whose partners are busy, and the last id when repeats
        // are off. After Length-1 steps every candidate has been tried; with Length 4 it gives up
        // on the third step and plays nothing.
        int it = 0;
		while(IsLocked(animationCParameter[id].name) || (!IsCanRelatedRun(animationCParameter[id].name) || (canRunSameAnim == false && id == lastID) ))
        {
            ++it;
            id += 1;

            if (id >= animationCParameter.Length)
                id = 1;

            if (it >= animationCParameter.Length - 1)
            {
                id = 0;
                hasAnim = false;

                break;
            }
        }

		// Trigger names are compared with clip names, so this is true when the chosen animation is
		// the one already playing.
		bool currAnimIsChosen = clips.Length > 0 && clips[0].clip.name == animationCParameter[id].name;

        if (hasAnim == true)
        {
            // Starts the partner animals' matching clips before this animal's own trigger is set.
            RelatedRun(animationCParameter[id].name);
            ColliderFreeze();

			// Clears leftover triggers so only the ones set below are pending.
			ClearAllTrigers();

			if (useIdleAsAnimBlend)
			{
				if (isSameAnimation || currAnimIsChosen)
				{
					//Idle animation use as falling between animations
					myAnimator.SetTrigger(animationCParameter[0].nameHash);
				}
			}

			myAnimator.SetTrigger(animationCParameter[id].nameHash);

            // Recorded so sequential order continues from here and repeats can be refused.
            lastID = id;

            PlayAudio(animationCParameter[id].name);


			return true;
        }

        return false;
    }

    /// <summary>
    /// Freeze objects collider to reject noob and accidient tapping
    /// </summary>
    protected void ColliderFreeze()
    {
		// Cancelling the pending re-enable first means each new animation restarts the full
		// activateColliderDelay.
		if (myCollider != null)
			myCollider.enabled = false;

        CancelInvoke("EnableCollider");
        Invoke("EnableCollider", activateColliderDelay);
    }


    /// <summary>
    /// Play animation-binded audio
    /// </summary>
    /// <param name="animName"></param>
    public void PlayAudio(string animName)
    {
		soundQueueCache.Clear();
		float soundCorrection = 0f;
        // Fills soundQueueCache with extra sounds for the multi-source player and returns the main
        // sound, or null when there is none.
        var audioStartInfo = Singleton<SoundController>.Instance.GetSounds(meshName, animName, ref soundQueueCache, out soundCorrection);

        if (audioStartInfo != null)
        {
            audioBlender.PlayNextSound(audioStartInfo.audioClip, audioStartInfo.delay, audioStartInfo.isloop,
                                       audioStartInfo.blend, audioStartInfo.blendIn, audioStartInfo.duration);
            // End-on-idle sounds are checked every 0.05 seconds, starting after 0.2 seconds, until
            // the animal is idle.
            if (audioStartInfo.isEndOnIdle)
            {
                InvokeRepeating("SoundEndOnIdleCheck", 0.2f, 0.05f);
            }
            else
            {
                // Avoid fadeout calling if no needed
                CancelInvoke("SoundEndOnIdleCheck");
            }
        }
        else
        {
            // With no main sound but queued extras, the previous main sound is faded out instead
            // of being left playing.
            if (soundQueueCache.Count > 0)
                audioBlender.FadeOut();
        }

        // The multi-source player is handed the queue on every call, whether or not it is empty.
        if (soundQueueCache != null && audioMultiSourceBlender != null)
            audioMultiSourceBlender.PlayNextMultiSource(soundQueueCache, soundCorrection);
    }

    void SoundEndOnIdleCheck()
    {
        // isIdlePlay is only ever set true, and only when an idle sound exists; so the end-on-idle
        // sound is stopped here only for animals without one, while CheckIdleAudio takes over for
        // the rest.
        if (IsIdleRunning())
        {
            if (!isIdlePlay)
                audioBlender.StopAudio();
            CancelInvoke("SoundEndOnIdleCheck");
        }
    }

    /// <summary>
    /// Check is idle selected as trigger, not as value
    /// </summary>
    void CheckIdleAudio()
    {
        if (audioBlender == null)
            return;

        // Plays the idle sound only when neither blender source already holds it, no non-idle
        // parameter is set, and the Animator is in or heading to idle; an empty queue is then
        // passed to the multi-source player.
        if (audioIdleInfo.audioClip != audioBlender.mainSource.clip &&
            audioIdleInfo.audioClip != audioBlender.otherSource.clip)
        {
            if (IsIdleTriggerOnly() == true)
            {
                if (IsIdleRunning() == true)
                {
                    audioBlender.PlayNextSound(audioIdleInfo.audioClip, audioIdleInfo.delay, audioIdleInfo.isloop,
                                           audioIdleInfo.blend, audioIdleInfo.blendIn, audioIdleInfo.duration);
                    soundQueueCache.Clear();
                    audioMultiSourceBlender.PlayNextMultiSource(soundQueueCache, 0);
                }
            }
        }
    }

    public void StopAudio()
    {
        if (audioBlender != null)
            audioBlender.StopAudio();
    }

    public void EnableCollider()
    {
		if (myCollider != null)
			myCollider.enabled = true;
    }

    public void DisableCollider()
    {
		if (myCollider != null)
			myCollider.enabled = false;
    }


    public void ClearAllTrigers()
    {
        // Resets every parameter as a trigger by hash; this needs animationCParameter, so an
        // Animator must exist.
        foreach (var animParam in animationCParameter)
            myAnimator.ResetTrigger(animParam.nameHash);
    }

    /// <summary>
    /// Check is animation clip locked
    /// </summary>
    /// <param name="clip"> AnimClip</param>
    /// <returns></returns>
    protected bool IsLocked(AnimationClip clip)
    {
        AnimationClip lockedClip = null;
        if (animLocked.TryGetValue(clip, out lockedClip))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// // Check is animation locked
    /// </summary>
    /// <param name="name"> Animation name</param>
    /// <returns></returns>
    protected virtual bool IsLocked(string name)
    {
        // Linear scan that matches a clip's name against a trigger name, because callers hold
        // parameter names rather than clips.
        foreach (var item in animLocked)
        {
            if (item.Key.name == name)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Run another objects animation, if its current animation is Idle type
    /// </summary>
    /// <param name="clip">objects animation clip</param>
    /// <returns></returns>
    protected bool RelatedRun(AnimationClip clip)
    {
        // Returns false without starting anything when a partner is busy and isRelativeInteruption
        // is off. Otherwise it starts every partner clip and returns whether all partners were
        // idle. A clip with no related entry returns true.
        isRunWithRelatedAnim = false;
        var oneAnimAtime = isRelativeInteruption;
        var isIdleRun = true;
        AnimRelated res = null;
        if (animRealted.TryGetValue(clip, out res))
        {
            foreach (var item in res.related)
            {
                if (item.animal.IsIdleRunning() == false)
                {
                    isIdleRun = false;
                    break;
                }
            }

            if (isIdleRun == false && !oneAnimAtime)
            {
                return false;
            }

            foreach (var i in res.related)
            {
                i.animal.RunAnimation(i.clip.name);
                isRunWithRelatedAnim = true;
            }
        }

        return isIdleRun;
    }

    /// <summary>
    /// Run all related animations if main animation playing
    /// </summary>
    /// <param name="animName">objects animation</param>
    /// <returns></returns>
    protected virtual bool RelatedRun(string animName)
    {
        // Maps a trigger name to the first related clip with that name; returns true when none
        // matches.
        bool res = true;
        foreach (var item in animRealted)
        {
            if(item.Key.name == animName)
                return RelatedRun(item.Key);
        }
        return res;
    }


    /// <summary>
    /// Check is can be playd 
    /// </summary>
    /// <param name="animName">objects animation</param>
    /// <returns></returns>
    protected virtual bool IsCanRelatedRun(string animName)
    {
		// Returns false when any partner of the matching clip is not idle, and true when all
		// partners are idle or the name has no related entry.
		bool res = true;
        foreach (var item in animRealted)
        {
            if (item.Key.name == animName)
            {
                AnimRelated ar = null;
                if (animRealted.TryGetValue(item.Key, out ar))
                {
                    foreach (var related in ar.related)
                    {
                        if (!related.animal.IsIdleRunning())
                        {
                            res = false;
                            break;
                        }
                    }
                    if (!res)
                        return false; 
                }
                return res;
            }
        }
        return res;
    }


    public virtual void RunAnimation(string animName)
    {
        // Looks up the parameter index by name; the name must match a parameter, because the index
        // is used directly below.
        int id = 0;        
        foreach (var animParam in animationCParameter)
        {
            if (animParam.name == animName)
                break;
            ++id;
        }

        // Set trigger actually
		lastID = id;

		ClearAllTrigers();
		// Marks this animal as running a related animation, so its own taps cannot interrupt it
		// without isRelativeInteruption.
		isRunWithRelatedAnim = true;
        myAnimator.SetTrigger(animationCParameter[lastID].nameHash);
        PlayAudio(animName);
		ColliderFreeze();
    }

    /// <summary>
    /// Block info triger raset, not idle run method
    /// </summary>
    public void ActiveAnimChangeBlocker()
    {
            // Sets the same flag as RunAnimation, so taps cannot interrupt the current animation
            // until the animal is next tapped while idle.
            isRunWithRelatedAnim = true;
    }


    /// <summary>
    /// Return last animation parametre id
    /// </summary>
    /// <returns></returns>
    public int GetLastID()
    {
        return lastID;
    }

    public string GetAnimParramName(int id)
    {
		return animationCParameter[id].name;
    }

    public virtual bool IsIdleTriggerOnly()
    {
        foreach (var item in animationCParameter)
        {
            // Returns false when any parameter whose name lacks Idle reads true.
            if (myAnimator.GetBool(item.nameHash) && !item.name.Contains("Idle"))
            {
                return false;
            }
        }
        return true;
    }

    public virtual bool IsIdleRunning()
    {
        // During a transition only the target matters: the animal is idle if any next clip is an
        // Idle clip. Otherwise it is idle when every current clip name contains Idle, which
        // includes having no clip. For example, blending Action1 into Idle already counts as idle.
        var animCurrent = myAnimator.GetCurrentAnimatorClipInfo(0);
               
        var animNext = myAnimator.GetNextAnimatorClipInfo(0);

        foreach (var item in animNext)
        {
            if (item.clip.name.Contains("Idle"))
                return true;
        }

        if (animNext.Length > 0)
            return false;

        foreach (var i in animCurrent)
            if (!i.clip.name.Contains("Idle"))
                return false;

        return true;
    }

    public bool isAnimRunning(string name)
    {
        // True when the named clip is playing or is the target of the current transition.
        var animCurrent = myAnimator.GetCurrentAnimatorClipInfo(0);

        var animNext = myAnimator.GetNextAnimatorClipInfo(0);

        foreach (var item in animCurrent)
            if (item.clip.name == name)
                return true;

        foreach (var item in animNext)
            if (item.clip.name == name)
                return true;

        return false;
    }

    public void ReLoadAllSound()
    {
        // Force-ordered mode plays animations in sequence without repeats; otherwise the inspector
        // settings cached in Awake return.
        if (Singleton<PlayerInfo>.Instance.isForceOrdered)
        {
            canRunSameAnim = false;
            rndAnimOrder = false;
        }
        else
        {
            canRunSameAnim = cached_canRunSameAnim;
            rndAnimOrder = cached_rndAnimOrder;
        }
        
        // Both polls are cancelled, and the idle one restarted, so they use the freshly loaded
        // sound info.
        CancelInvoke("CheckIdleAudio");
        CancelInvoke("SoundEndOnIdleCheck");

        audioIdleInfo = Singleton<SoundController>.Instance.GetSounds(meshName, "Idle");
        if (audioIdleInfo != null)
        {
            isIdlePlay = true;
            InvokeRepeating("CheckIdleAudio", 0.05f, 0.05f);
        }

        // Replays the sound for the clip now playing; this needs at least one current clip on
        // layer 0.
        StopAudio();
        var clips = myAnimator.GetCurrentAnimatorClipInfo(0);
        PlayAudio(clips[0].clip.name);
    }

    public Vector3 GetColliderObjectPos()
    {
        // Requires a collider to be assigned.
        return myCollider.transform.position;
    }
}
