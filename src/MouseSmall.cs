/*
 * Spins `jumpBody` during each jump using a randomly chosen JumpData entry. The spin's duration is
 * the length of the Action1 clip. ClearJump resets the jump timer, which Update then eases before
 * the next spin can start.
 */
using UnityEngine;

public class MouseSmall : Animal
{
    [SerializeField]
    private GameObject jumpBody;

    [System.Serializable]
    class JumpData
    {
        public AnimationCurve xPCurve;
        public AnimationCurve xRCurve;
        /// <summary>
        /// Axes whose component equals exactly 1 follow `xRCurve`. The others keep a fixed default
        /// angle.
        /// </summary>
        public Vector3 vParts;
        public JumpData()
        {
            xPCurve = null;
            xRCurve = null;
            vParts = Vector3.zero;
        }
    }
    [SerializeField]
    private JumpData[] jumpsData;
    JumpData currentJump;

    private int lastRnd;
    float time;
    int clearJump;
    float jumpTime = 0.5f;

    void Start()
    {
        // Defaults to 0.5 s if no clip named Action1 is found.
        AnimationClip[] aClips = myAnimator.runtimeAnimatorController.animationClips;
        for (int i = 0; i < aClips.Length; i++)
        {
            if (aClips[i].name == "Action1")
            {
                jumpTime = aClips[i].length;
            }
        }
    }

    public void ClearJump()
    {
        time = 0;
        // Since `time` is zeroed first, this always yields −1. Update's ease-to-zero branch then
        // finishes on its next frame.
        clearJump = time >= jumpTime / 2 ? 1 : -1;
    }

    public override void RunAnimation(string animName)
    {
        base.RunAnimation(animName);
        int rnd = Random.Range(0, jumpsData.Length);
        // Picking the same entry twice in a row is avoided by stepping to the next one with
        // wraparound. Example: 3 entries, last 2, roll 2 gives 0. With one entry it stays 0.
        if (rnd == lastRnd)
        {
            rnd = (rnd + 1) >= jumpsData.Length ? 0 : rnd + 1;
        }
        lastRnd = rnd;
        currentJump = jumpsData[rnd];
        time = 0;
    }

    void Update()
    {
        if (clearJump != 0)
        {
            if (clearJump == 1)
            {
                time = Mathf.Lerp(time, jumpTime, 0.2f);
                if (jumpTime - time < 0.1f)
                {
                    clearJump = 0;
                    time = 0;
                }
            }
            else if (clearJump == -1)
            {
                time = Mathf.Lerp(time, 0, 0.2f);
                if (time < 0.1f)
                {
                    clearJump = 0;
                    time = 0;
                }
            }
        }
        else if (currentJump != null)
        {
            time += Time.deltaTime;
            float normk = time / jumpTime;

            Vector3 defaultDeltaV = new Vector3(0, 90, -90);
            // `xRCurve` at the normalized time is scaled to degrees (1 becomes 360°). Non-selected
            // axes use 0, 90 and −90.
            Vector3 fToSetV = new Vector3(
                currentJump.vParts.x == 1 ? (currentJump.xRCurve.Evaluate(normk)) * 360 : defaultDeltaV.x,
                currentJump.vParts.y == 1 ? (currentJump.xRCurve.Evaluate(normk)) * 360 : defaultDeltaV.y,
                currentJump.vParts.z == 1 ? (currentJump.xRCurve.Evaluate(normk)) * 360 : defaultDeltaV.z);
            jumpBody.transform.localRotation = Quaternion.Euler(fToSetV);
            // The jump ends at 99% of the clip, leaving the body at its last rotation.
            if (normk >= 0.99f)
            {
                currentJump = null;
            }
        }
    }
}
