/*
 * Downloads images over HTTP and turns each into a tk2dSprite, cached by file name with a
 * reference count. Callers request a file through setSprite with a callback; one download per file
 * name is started, and every callback queued in the meantime runs once the sprite is cached.
 * getSprite then counts a reference, and unloadTk2dSprite releases one and destroys the sprite
 * objects when the count drops to zero. One instance survives scene loads; later copies hand it
 * their camera and destroy themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Cache entry: the sprite, its reference count, the GameObjects to destroy on unload, and the
/// texture's pixel size.
/// </summary>
public class ObjectReference
{
    public UnityEngine.Object mObject;
    public int mRefCount = 0;
    public Stack<GameObject> mGOCache = new Stack<GameObject>();
    public int mWidth = 0;
    public int mHeight = 0;

    public void resetRefCount()
    {
        mRefCount = 0;
    }
}

/// <summary>
/// Carries a result out of a coroutine, since iterator methods cannot have out parameters.
/// </summary>
public class ObjectContainer
{
    public UnityEngine.Object mObject;
}

public class HTTPDownload : MonoBehaviour
{
    public static HTTPDownload Instance { get; private set; }

    public tk2dCamera mCamera = null;

    public string httpDataPathUrl = "https://www.game-data-host.example/data/";
    private Dictionary<string, ObjectReference> mTk2dSpriteDictionary = new Dictionary<string, ObjectReference>();
    public delegate void SetSpriteEvent(string filename);
    public Dictionary<string, SetSpriteEvent> mLoadingList = new Dictionary<string, SetSpriteEvent>();

    private void OnEnable()
    {
        if (Instance && Instance != this)
        {
            Instance.mCamera = mCamera;
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
    }
    
    /// <summary>
    /// An empty httpPath means the base URL plus filename. Any other value is used as the full URL,
    /// and filename then only labels log output. On error the container is left untouched.
    /// </summary>
    public IEnumerator downloadTexture( string filename, ObjectContainer container, string httpPath="" )
    {
        if ( httpPath == string.Empty )
        {
            httpPath = httpDataPathUrl + filename;
        }
        WWW www = new WWW(httpPath);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError(filename + ": " + www.error);
            www.Dispose();
            yield break;
        }
        container.mObject = www.texture;
        www.Dispose();
    }

    /// <summary>
    /// The callback runs at once for a cached file, otherwise after the download finishes. It
    /// counts no reference; only getSprite does. Three calls for one file while it loads start one
    /// coroutine and queue three callbacks in call order.
    /// </summary>
    public void setSprite(string filename, SetSpriteEvent evt, string httpPath="")
    {
        if ( mTk2dSpriteDictionary.ContainsKey(filename) )
        {
            evt(filename);
        } 
        else
        {
            if (!mLoadingList.ContainsKey(filename))
            {
                // The null placeholder marks the download as started; += on a null delegate just
                // stores evt.
                mLoadingList.Add(filename, null);
                StartCoroutine(downloadTk2dSprite(filename, httpPath));
            }
            mLoadingList[filename] += evt;
        }
    }

    /// <summary>
    /// Each successful call adds one reference for one unloadTk2dSprite call to release; an unknown
    /// file returns null and changes nothing.
    /// </summary>
    public tk2dSprite getSprite(string filename)
    {
        tk2dSprite sprite = null;
        if ( mTk2dSpriteDictionary.ContainsKey(filename) )
        {
            mTk2dSpriteDictionary[filename].mRefCount++;
            sprite = (tk2dSprite)mTk2dSpriteDictionary[filename].mObject;
        }
        return sprite;
    }

    public void getSpriteSize(string filename, out int width, out int height)
    {
        if ( mTk2dSpriteDictionary.ContainsKey(filename) )
        {
            width = mTk2dSpriteDictionary[filename].mWidth;
            height = mTk2dSpriteDictionary[filename].mHeight;
        }
        else 
        {
            width = 0;
            height = 0;
        }
    }

    private IEnumerator downloadTk2dSprite( string filename, string httpPath="" )
    {
        ObjectContainer container = new ObjectContainer();
        yield return StartCoroutine(downloadTexture(filename, container, httpPath));

        // Create tk2dSprite from Texture2D. A failed download drops its queue entry, so a later
        // setSprite for the file downloads it again; the queued callbacks are not run.
        if ( container.mObject == null )
        {
            mLoadingList.Remove(filename);
            yield break;
        }
        Texture2D texture = (Texture2D)container.mObject;
        if (texture == null)
        {
            mLoadingList.Remove(filename);
            yield break;
        }

        tk2dSpriteCollectionSize collectionSize = tk2dSpriteCollectionSize.ForTk2dCamera();
        if (mCamera != null)
        {
            collectionSize = tk2dSpriteCollectionSize.ForTk2dCamera( mCamera );
        }

        // The rect covers the whole texture, and the anchor is its center in pixels; integer
        // division puts a 101-pixel width's anchor at 50.
        GameObject spriteGO = tk2dSprite.CreateFromTexture(texture, collectionSize, new Rect(0f, 0f, texture.width, texture.height),
                                                           new Vector2(texture.width/2, texture.height/2) );
        spriteGO.transform.localPosition = new Vector3(0, -1000, 0);
        tk2dSprite sprite = spriteGO.GetComponent<tk2dSprite>();

        if (!mTk2dSpriteDictionary.ContainsKey(filename))
        {
            ObjectReference reference = new ObjectReference();
            reference.mObject = sprite;
            // Unload pops in reverse order, so the collection object is destroyed before the
            // sprite object.
            reference.mGOCache.Push(spriteGO);
            reference.mGOCache.Push(sprite.Collection.gameObject);

            reference.mWidth = texture.width;
            reference.mHeight = texture.height;

            mTk2dSpriteDictionary.Add(filename, reference);
            // The entry starts with zero references; each queued callback gets the filename, and
            // then the queue entry is dropped.
            mLoadingList[filename](filename);
            mLoadingList.Remove(filename);
        }
        else
        {
            // If the file already loaded
            Debug.Log("Duplicate Download");
            DestroyImmediate(spriteGO);
            DestroyImmediate(sprite.Collection.gameObject);
        }
    }

    /// <summary>
    /// Two getSprite calls give a count of 2. The first unload leaves 1, and the second destroys
    /// both cached objects and drops the entry, so a later setSprite downloads the file again. A
    /// cached file never taken goes from 0 to -1 and is destroyed too.
    /// </summary>
    public void unloadTk2dSprite(string filename)
    {
        if (mTk2dSpriteDictionary.ContainsKey(filename))
        {
            mTk2dSpriteDictionary[filename].mRefCount--;
            if (mTk2dSpriteDictionary[filename].mRefCount <= 0)
            {
                ObjectReference objectReference = mTk2dSpriteDictionary[filename]; 
                mTk2dSpriteDictionary.Remove(filename);

                while (objectReference.mGOCache.Count > 0)
                {
                    DestroyImmediate(objectReference.mGOCache.Pop());
                }
            }
        }
    }
}
