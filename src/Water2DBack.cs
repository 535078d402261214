/*
 * Draws a second water strip whose top edge copies a front Water2D's every frame, shifted by
 * shiftAgainstFrontWater. Awake takes density and width from the front water and Start builds the
 * mesh from them, so the columns match.
 */
using UnityEngine;

public class Water2DBack : Water2D
{
    [SerializeField]
    private Water2D frontWater;
    [SerializeField]
    private float shiftAgainstFrontWater;

    void Awake()
    {
        waterMat = GetComponent<Renderer>().material;
        mf = GetComponent<MeshFilter>();

        frontWater.CopyMainSettingTo(this);
    }

    void Start()
    {
        GenerateMesh();
    }

    void LateUpdate()
    {
        WaterMove();

        if(frontWater != null)
        {
            // With 22 vertices, vc is 10, and the loop covers all 11 top vertices.
            int vc = (vertices.Length - 1) / 2;
            for (int i = 0; i <= vc; ++i)
            {
                int vertexIndex = i * 2 + 1;

                Vector3 v = frontWater.vertices[vertexIndex];
                vertices[vertexIndex] = new Vector3(v.x, v.y + shiftAgainstFrontWater, vertices[vertexIndex].z);
            }

        mesh.vertices = vertices;
        }
    }
}
