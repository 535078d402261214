/*
 * Maps screen positions onto the world plane z = 0 by casting a camera ray against hPlane.
 * GetTerrainProjectedPos returns the camera's own x and y. Update's level check does nothing.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    private Camera _camera;

    [SerializeField]
    Plane hPlane = new Plane(Vector3.back, Vector3.zero);

    void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    public Vector2 GetTerrainProjectedPos()
    {
        Vector3 campos = transform.position;
        return new Vector2(campos.x, campos.y);
    }

    void Update()
    {
        if (Singleton<GameController>.Instance.level != null)
        {
        }
    }

    public Vector3 GetInEnvCoord(Vector3 pos)
    {
        if (_camera == null)
        {
            // Fetches the camera here if this runs before Awake has set it.
            _camera = GetComponent<Camera>();
        }

        Ray ray = _camera.ScreenPointToRay(pos);
        float distance = 0;
        if (hPlane.Raycast(ray, out distance))
        {
            Vector3 point = ray.GetPoint(distance);
            return point;
        }

        // If Plane.Raycast finds no hit in front of the camera, for example a ray parallel to the
        // plane, the world origin is returned.
        return new Vector3(0, 0, 0);
    }


}
