/*
 * Builds a flat water strip mesh and ripples its top edge from a list of wave spots. GenerateMesh
 * lays out density+1 columns across width, each with a fixed bottom vertex and a movable top
 * vertex, and tmpPowers holds one height offset per column. Each LateUpdate scrolls the texture,
 * lets the offsets decay toward zero, and adds each live spot's cosine ripple around its source
 * column. It then writes top plus offset into the top vertices and removes a spot whose power fell
 * below zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Water2D : MonoBehaviour
{
    [SerializeField]
    protected int density = 10;
    [SerializeField]
    private float bottom = 0;
    [SerializeField]
    private float top = 2;
    [SerializeField]
    private float width = 10;
    [SerializeField]
    private float tiling = 1;
    /// <summary>
    /// Share of powerFactor removed per frame once a spot has outlived its duration.
    /// </summary>
    [SerializeField]
    private float powerFadeOutFactor = 0.1f;

    [SerializeField]
    private List<WaveSpot> waveSpots = new List<WaveSpot>();
    [System.NonSerialized]
    public Vector3[] vertices;
    [System.NonSerialized]
    public MeshFilter mf;
    [System.NonSerialized]
    public Mesh mesh;
    [SerializeField]
    private float waterSpeed = .05f;

    [SerializeField]
    private float callDownFactor = 0.1f;
    [SerializeField]
    private float waveScaleOnMove = 3;

    protected Material waterMat;

    [System.Serializable]
    public class WaveSpot
    {
        /// <summary>
        /// Column index the spot is centred on, truncated when used; a duration of zero or less
        /// keeps the spot growing and never fading.
        /// </summary>
        public float source;
        public float duration;

        [System.NonSerialized]
        public float time;
        [System.NonSerialized]
        public float power;
        [System.NonSerialized]
        public float chachedtimeScale;
        public float limmit = 0.1f;
        public float dstFactor = 1;
        public float powerFactor = 0.01f;
        public int maxСovering = 5;
        public float waveWScale = 3f;
        public float waveSpeed = 1f;

        public float timeScale = 1;

        /// <summary>
        /// While set, the spot's amplitude eases toward waveScaleOnMove instead of 1.
        /// </summary>
        public bool isMoving;
        [System.NonSerialized]
        public float moveFactor;

        public void ToMoveState()
        {
            if (!isMoving)
                isMoving = true;
        }

        public void ToUnMoveState()
        {
            if (isMoving)
                isMoving = false;
        }
    }

    private struct WaterPoint
    {
        public int index;
        public Vector3 vertex;
        public float wave;
    }

    /// <summary>
    /// One height offset per column; entry i drives top vertex 2i+1.
    /// </summary>
    private float[] tmpPowers;

    /// <summary>
    /// Column spacing in local units, also the distance step in the ripple falloff.
    /// </summary>
    private float quad_w;

    /// <summary>
    /// Converts a world point to a fractional column index clamped to [0, density]. For example,
    /// with width 10 and density 10, local x 3.5 gives 3.5.
    /// </summary>
    public float GetSourse(Vector3 worldPos)
    {
        Vector4 pos = new Vector4(worldPos.x, worldPos.y, worldPos.z, 1);//world
        pos = transform.worldToLocalMatrix * pos;
        float shouldBeSource = pos.x / quad_w;
        shouldBeSource = Mathf.Clamp(shouldBeSource, 0, tmpPowers.Length - 1);
        return shouldBeSource;
    }

    void Awake()
    {
        mf = GetComponent<MeshFilter>();
         waterMat = GetComponent<Renderer>().material;
        GenerateMesh();

        // The mesh starts at local x 0, so shifting left by half the width centres the strip on
        // its placed x.
        transform.position = new Vector3(-width / 2f + transform.position.x, transform.position.y, transform.position.z);
    }

    void Start()
    {
    }

    /// <summary>
    /// With density 10 and width 10, this gives quad_w 1, 22 vertices with bottom at even and top
    /// at odd indices, and 60 triangle indices. The u coordinate is x/(tiling*width), so tiling 1
    /// stretches one texture repeat across the strip.
    /// </summary>
    protected void GenerateMesh()
    {
        tmpPowers = new float[density + 1];

        mesh = new Mesh();
        mf.mesh = mesh;

        vertices = new Vector3[(density + 1) * 2];
        Vector2[] waterMapping;

        waterMapping = new Vector2[(density + 1) * 2];

        quad_w = width / density;

        float quad_x = 0;

        float tilingWidth = tiling * width;

        int vertsIndex = 0;
        int mapIndex = 0;

        vertices[vertsIndex++] = new Vector3(quad_x, bottom, 0);
        vertices[vertsIndex++] = new Vector3(quad_x, top, 0);
        waterMapping[mapIndex++] = new Vector2(quad_x / tilingWidth, 0);
        waterMapping[mapIndex++] = new Vector2(quad_x / tilingWidth, 1);
        while (vertsIndex < vertices.Length)
        {
            quad_x += quad_w;

            vertices[vertsIndex++] = new Vector3(quad_x, bottom, 0);
            vertices[vertsIndex++] = new Vector3(quad_x, top, 0);

            waterMapping[mapIndex++] = new Vector2(quad_x / tilingWidth, 0);
            waterMapping[mapIndex++] = new Vector2(quad_x / tilingWidth, 1);
        }

        int[] triangles = new int[6 * density];

        int indx = 0;
        int triIndex = 0;
        // Each quad becomes two triangles that share the edge between indx+1 and indx+2.
        while (triIndex < triangles.Length)
        {
            triangles[triIndex++] = indx;
            triangles[triIndex++] = indx + 1;
            triangles[triIndex++] = indx + 2;
            triangles[triIndex++] = indx + 1;
            triangles[triIndex++] = indx + 3;
            triangles[triIndex++] = indx + 2;
            indx += 2;
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = waterMapping;
    }

    public void AddSpot(WaveSpot waveSpot)
    {
        waveSpots.Add(waveSpot);
    }

    protected void WaterMove()
    {
        waterMat.mainTextureOffset += new Vector2(Mathf.Sin(waterSpeed * Time.deltaTime), 0);
    }

    void LateUpdate()
    {
        WaterMove();

        int spotIndex = -1;

        for (int i = 0; i < tmpPowers.Length; ++i)
        {
            // The decay is not scaled by frame time: callDownFactor 0.1 removes 10% of each offset
            // per frame.
            tmpPowers[i] = Mathf.Lerp(tmpPowers[i], 0, callDownFactor);
        }

        for (int i = 0; i < waveSpots.Count; ++i)
        {
            WaveSpot ws = waveSpots[i];
            ws.time += Time.deltaTime * ws.timeScale;

            // Power rises by powerFactor up to limmit, then falls after the duration. With
            // powerFactor 0.01, limmit 0.1 and fade factor 0.1, it peaks in 10 frames and takes
            // about 101 frames to drop below zero.
            if (ws.duration > 0 && ws.time >= ws.duration)
            {
                ws.power -= ws.powerFactor * powerFadeOutFactor;
            }
            else
                ws.power = Mathf.Clamp(ws.power + ws.powerFactor, 0, ws.limmit);

            if (ws.power < 0)
            {
                // Only the last negative spot is recorded, so one spot is removed per frame;
                // others stay negative, add nothing, and go on later frames.
                spotIndex = i;
            }
            else
            {
                float dstP = 1;
                int maxСovering = Mathf.Min(ws.maxСovering, tmpPowers.Length - 1);

                if (ws.isMoving)
                {
                    ws.moveFactor = Mathf.Lerp(ws.moveFactor, waveScaleOnMove, .1f);
                }
                else
                {
                    ws.moveFactor = Mathf.Lerp(ws.moveFactor, 1, .1f);
                }
                // The centre column takes the average of samples at distance 1 and 1+quad_w.
                // Max(d^4*dstFactor, 1) never lets the divisor shrink the sample below its raw
                // value, and with quad_w 1 and dstFactor 1 a sample at d = 2 is divided by 16.
                float centrP1 = ws.moveFactor * ws.power * Mathf.Cos((ws.time * ws.waveSpeed + dstP) * ws.waveWScale) / Mathf.Max(Mathf.Pow(dstP, 4) * ws.dstFactor, 1);
                float centrP2 = ws.moveFactor * ws.power * Mathf.Cos((ws.time * ws.waveSpeed + (dstP + quad_w)) * ws.waveWScale) / Mathf.Max(Mathf.Pow(dstP + quad_w, 4) * ws.dstFactor, 1);

                tmpPowers[(int)ws.source] += (centrP1 + centrP2) / 2;

                dstP += quad_w;
                // Columns j away on both sides get the same sample, and out-of-range ones are
                // skipped; maxCovering is capped at density.
                for (int j = 1; j < maxСovering; ++j)
                {
                    float dPow = ws.moveFactor * ws.power * Mathf.Cos((ws.time * ws.waveSpeed + dstP) * ws.waveWScale) / Mathf.Max(Mathf.Pow(dstP, 4) * ws.dstFactor, 1);
                    if ((int)ws.source + j < tmpPowers.Length)
                        tmpPowers[(int)ws.source + j] += dPow;
                    if ((int)ws.source - j >= 0)
                        tmpPowers[(int)ws.source - j] += dPow;
                    dstP += quad_w;
                }
            }
        }

        for (int i = 0; i < tmpPowers.Length; ++i)
        {
            int vertexIndex = i * 2 + 1;
            vertices[vertexIndex] = new Vector3(vertices[vertexIndex].x, tmpPowers[i] + top, vertices[vertexIndex].z);
        }

        mesh.vertices = vertices;

        // Removal waits until after the loop so spot indices stay valid during it.
        if (spotIndex != -1)
            waveSpots.RemoveAt(spotIndex);
    }

    /// <summary>
    /// Only density and width are copied; every other setting keeps the target's own value.
    /// </summary>
    public void CopyMainSettingTo(Water2D copyTo)
    {
        copyTo.density = density;
        copyTo.width = width;
    }
}
