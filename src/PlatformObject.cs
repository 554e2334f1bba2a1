/*
 * Sends a platform back to the object pool and notifies PlatformManager once the platform's
 * rightmost rendered edge has scrolled left of the camera's left edge plus
 * PlatformManager.sKillDistance.
 */
using UnityEngine;

public class PlatformObject : MonoBehaviour
{
    public Transform _Transform { get; private set; }

    float mMostRightPoint = float.NegativeInfinity;

    // Use this for initialization
    void Start()
    {
        _Transform = transform;

        float basis = _Transform.position.x;

        Renderer[] all = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in all)
        {
            // The right edge is stored as an offset from the pivot, measured once at Start. For
            // example, a pivot at x 10 with a renderer reaching x 14 gives 4.
            float d = r.bounds.max.x - basis;

            if (mMostRightPoint < d) mMostRightPoint = d;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Viewport (0,0) is the bottom-left corner, so this is the camera's left edge in world x.
        float camLeftpoint = Camera.main.ViewportToWorldPoint(Vector2.zero).x + PlatformManager.sKillDistance;

        float goRightPoint = _Transform.position.x + mMostRightPoint;

        if (goRightPoint < camLeftpoint)
        {
            ObjectPool.instance.PoolObject(gameObject, true);

            PlatformManager.instance.notifyPlaformDestroyed(gameObject);

            return;
        }
    }
}
