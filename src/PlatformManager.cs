/*
 * Keeps the one live platform root, which streams level sequences ahead of the main camera and
 * shifts everything back when the camera moves too far. LateUpdate spawns sequences until the next
 * streaming point is past the camera's right edge. When allowed, it moves all direct children and
 * both streaming points back by a fixed threshold, then raises EvtOnResetPosition. Awake needs
 * Camera.main, GameManager.instance and LevelManager.instance to exist already. A restart puts the
 * streaming points back at the origin and respawns the start sequence. The class also caches layer
 * indices and the bitmasks built from them.
 */
using UnityEngine;

public class PlatformManager : MonoBehaviour
{
    /// <summary>
    /// This single value is both the camera local x that triggers a shift and the distance
    /// everything is shifted by.
    /// </summary>
    public float mResetPositionThreshold = 5.0f;
    
    /// <summary>
    /// Raised only after the children and both streaming points have already been moved back.
    /// </summary>
    public event System.Action EvtOnResetPosition;
    public event System.Action<GameObject> EvtOnPlaformDestroyed;

    /// <summary>
    /// The masks use 0 to mean "not built yet". Each one is computed on first read from the cached
    /// layer indices below.
    /// </summary>
    private static int sDestructibleTerrainMask = 0;
    private static int sMovablePlayerDestructibleMask = 0;
    private static int sPlayerDestructibleTerrainMask = 0;

    public static PlatformManager instance { get; private set; }

    public static int DestructibleLayer
    {
        get
        {
            // -1 means "not looked up". NameToLayer also returns -1 for an unknown layer name, so
            // a missing layer is looked up again on every read.
            if(sDestructibleLayer == -1)
            {
                sDestructibleLayer = LayerMask.NameToLayer("Destructibles");
            }

            return sDestructibleLayer;
        }
    }
    private static int sDestructibleLayer = -1;

    public static int TerrainLayer
    {
        get
        {
            if(sTerrainLayer == -1)
            {
                sTerrainLayer = LayerMask.NameToLayer("Terrain");
            }

            return sTerrainLayer;
        }
    }
    private static int sTerrainLayer = -1;

    public static int MovableLayer
    {
        get
        {
            if(sMovableLayer == -1)
            {
                sMovableLayer = LayerMask.NameToLayer("MovingObject");
            }

            return sMovableLayer;
        }
    }
    private static int sMovableLayer = -1;

    public static int PlayerLayer
    {
        get
        {
            if(sPlayerLayer == -1)
            {
                sPlayerLayer = LayerMask.NameToLayer("Player");
            }

            return sPlayerLayer;
        }
    }
    private static int sPlayerLayer = -1;
    
    public static int UILayer
    {
        get
        {
            if(sUILayer == -1)
            {
                sUILayer = LayerMask.NameToLayer("_UI");
            }

            return sUILayer;
        }
    }
    private static int sUILayer = -1;

    public static int DestructibleTerrainMask
    {
        get
        {
            if(sDestructibleTerrainMask == 0)
            {
                // If Destructibles were layer 8 and Terrain layer 9, the mask would be
                // (1<<8)|(1<<9) = 0x300.
                sDestructibleTerrainMask = (1 << DestructibleLayer) | (1 << TerrainLayer);
            }
            
            return sDestructibleTerrainMask;
        }
    }

    public static int MovablePlayerDestructibleMask
    {
        get
        {
            if(sMovablePlayerDestructibleMask == 0)
            {
                sMovablePlayerDestructibleMask = (1 << MovableLayer) | (1 << PlayerLayer) | (1 << DestructibleLayer);
            }
            
            return sMovablePlayerDestructibleMask;
        }
    }

    public static int PlayerDestructibleTerrainMask
    {
        get
        {
            if(sPlayerDestructibleTerrainMask == 0)
            {
                sPlayerDestructibleTerrainMask = (1 << PlayerLayer) | (1 << DestructibleLayer) | (1 << TerrainLayer);
            }
            
            return sPlayerDestructibleTerrainMask;
        }
    }

    public Transform _Transform { get; private set; }

    public static float sKillDistance = -10.0f;

	void Awake()
    {
        // A second manager destroys its own object and returns before it spawns anything or
        // subscribes to restart.
        if(PlatformManager.instance != null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        PlatformManager.instance = this;



        mCameraTransform = Camera.main.transform;
        _Transform = transform;

        // The start sequence is spawned before the restart subscription, and onRestart spawns it
        // again on each restart.
        spawnStartSequence();
        GameManager.instance.EvtOnRestart += onRestart;
    }
    
    void LateUpdate()
    {
        if(Camera.main == null)
        {
            return;
        }
        
        // Viewport point (1,0,0) is the right edge of the view, so this is the world x of that
        // edge.
        float cameraX = Camera.main.ViewportToWorldPoint(Vector3.right).x;
        // Each spawn must move mNextStreamingPoint forward, or this loop never ends.
        while(cameraX >= mNextStreamingPoint)
        {
            spawnNextSequence();
        }
        
        Movable hero = GameManager.instance.mHero;
        if(canResetPosition)
        {
            // The shift happens only while the hero is missing or airborne (neither grounded nor
            // walled).
            if(hero == null || (!hero.IsGrounded && !hero.IsWalled))
            {
                if(mCameraTransform.localPosition.x >= mResetPositionThreshold)
                {
                    // With a threshold of 5 and the camera at local x 5.3, a streaming point of 12
                    // becomes 7, and every child moves 5 units left.
                    mNextSequencePoint.x -= mResetPositionThreshold;
                    mNextStreamingPoint -= mResetPositionThreshold;
                    
                    // Only direct children of this transform are moved. Their own children follow
                    // through the hierarchy.
                    int childCnt = _Transform.childCount;
                    for(int i=0; i<childCnt; ++i)
                    {
                        Transform child = _Transform.GetChild(i).transform;
                        Vector3 local = child.localPosition;
                        local.x -= mResetPositionThreshold;
                        child.localPosition = local;
                    }
                    
                    if(EvtOnResetPosition != null)
                    {
                        EvtOnResetPosition();
                    }
                }
            }
        }

        if(Input.GetKeyDown(KeyCode.R))
        {
            GameManager.instance.restart();
        }
    }

    void onRestart()
    {
        // Clears the disable counter as well, so any pending disableResetPosition calls are
        // dropped on restart.
        mNextSequencePoint = Vector2.zero;
        mNextStreamingPoint = 0.0f;

        spawnStartSequence();

        mDisableResetPositionCounter = 0;
    }

    void spawnStartSequence()
    {
        LevelSequence sequence = LevelManager.instance.startSequence.GetComponent<LevelSequence>();
        // Places the sequence at the current point under this transform. It returns where the
        // following sequence starts and, through the out parameter, the camera x that triggers the
        // next spawn.
        mNextSequencePoint = sequence.spawnSequence(mNextSequencePoint, _Transform, out mNextStreamingPoint);
        // Needs an object tagged "GangLeader" with a Movable component once the start sequence is
        // spawned; FindWithTag returns null otherwise and the GetComponent call throws.
        GameManager.instance.mGangLeader = GameObject.FindWithTag("GangLeader").GetComponent<Movable>();
    }

    void spawnNextSequence()
    {
        LevelSequence sequence = LevelManager.instance.getRandomSequence(Movable.Type.Foot, GameManager.instance.CurrentLevel);
        mNextSequencePoint = sequence.spawnSequence(mNextSequencePoint, _Transform, out mNextStreamingPoint);
    }

    public void notifyPlaformDestroyed(GameObject who)
    {
        if (EvtOnPlaformDestroyed != null)
        {
            EvtOnPlaformDestroyed(who);
        }
    }

    Transform mCameraTransform;

    float mNextStreamingPoint;
    Vector2 mNextSequencePoint;
    
    /// <summary>
    /// The counter lets disable calls nest: shifting resumes only after as many enableResetPosition
    /// calls as disables. An extra enable stays at 0.
    /// </summary>
    int mDisableResetPositionCounter = 0;
    public void disableResetPosition()
    {
        mDisableResetPositionCounter++;
    }
    public void enableResetPosition()
    {
        mDisableResetPositionCounter = Mathf.Max(mDisableResetPositionCounter-1, 0);
    }
    bool canResetPosition { get { return mDisableResetPositionCounter == 0; } }
}    
