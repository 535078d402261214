/*
 * Gives each egg's bird renderers a random material from `birdsMat` and a random light tint.
 * Materials come from a static pool, so eggs that start in the same frame get different materials.
 * `SetRandomMat` can re-roll them. A tap runs the base action and then turns the parrot's gaze to
 * this egg.
 */
using System.Collections.Generic;
using UnityEngine;

public class Egg : Animal
{
    [SerializeField]
    protected Material[] birdsMat;
    private Material rndMat;

    [SerializeField]
    private Material baseBirdMat;
    private Color rndColor;

    [SerializeField]
    private bool freezeMatChange;

    List<Renderer> allRenderers = new List<Renderer>();

    [SerializeField]
    private Parrot parrot;

    /// <summary>
    /// This pool is shared by every Egg. When it is null, the next Start rebuilds it from that
    /// egg's `birdsMat`.
    /// </summary>
    static List<Material> globUnUsedMat = null;
    void Start()
    {
        if (globUnUsedMat == null)
        {
            globUnUsedMat = new List<Material>(birdsMat);
        }

        // The chosen material is removed from the pool, so later eggs in the same frame cannot
        // pick it.
        rndMat = globUnUsedMat[UnityEngine.Random.Range(0,globUnUsedMat.Count)];
        globUnUsedMat.Remove(rndMat);

        rndColor = new Color(UnityEngine.Random.Range(0.55f,0.85f), UnityEngine.Random.Range(0.55f,0.85f), UnityEngine.Random.Range(0.55f,0.85f), 1f);
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            // Only renderers whose texture matches `baseBirdMat` are recoloured. Reading
            // `r.material` gives each renderer its own instance, so each tint stays local to that
            // renderer.
            if (r.material.mainTexture == baseBirdMat.mainTexture)
            {
                allRenderers.Add(r);
            }
        }
        foreach (Renderer r in allRenderers)
        {
            r.material = rndMat;
            r.material.color = rndColor;
        }
    }

    public void SetRandomMat()
    {
        if (!freezeMatChange)
        {
            // Unlike Start, this draws from the whole `birdsMat` array, so eggs may end up sharing
            // a material.
            rndMat = birdsMat[UnityEngine.Random.Range(0, birdsMat.Length)];
            rndColor = new Color(UnityEngine.Random.Range(0.55f,0.85f), UnityEngine.Random.Range(0.55f,0.85f), UnityEngine.Random.Range(0.55f,0.85f), 1f);
            foreach (Renderer r in allRenderers)
            {
                r.material = rndMat;
                r.material.color = rndColor;
            }
        }
    }

    void Update()
    {
        // The pool is cleared every frame, so distinct materials are only guaranteed among eggs
        // whose Start runs in the same frame.
        globUnUsedMat = null;
    }

    public override bool StartAction()
    {
        bool result = base.StartAction();

        parrot.SetWachedPoint(this);

        return result;
    }
}
