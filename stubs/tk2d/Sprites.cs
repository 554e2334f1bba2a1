// Stands in for 2D Toolkit (tk2d): sprites and sprite collections, as state (names, ids, colour, order); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Texture[] textures = new Texture[1];

	public void SetNames(params string[] names)
	{
		spriteDefinitions = Array.ConvertAll(names, n => new tk2dSpriteDefinition { name = n });
	}

	public int GetSpriteIdByName(string name)
	{
		return Array.FindIndex(spriteDefinitions, d => d != null && d.name == name);
	}

	// A name the collection lacks is added, so a sprite set by name keeps it.
	internal int IdFor(string name)
	{
		int id = GetSpriteIdByName(name);
		if (id >= 0) return id;
		Array.Resize(ref spriteDefinitions, spriteDefinitions.Length + 1);
		spriteDefinitions[spriteDefinitions.Length - 1] = new tk2dSpriteDefinition { name = name };
		return spriteDefinitions.Length - 1;
	}

	internal tk2dSpriteDefinition Definition(int id)
	{
		return id >= 0 && id < spriteDefinitions.Length ? spriteDefinitions[id] : null;
	}
}

public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 100f;

	public static tk2dSpriteCollectionSize ForTk2dCamera() { return new tk2dSpriteCollectionSize(); }

	public static tk2dSpriteCollectionSize ForTk2dCamera(tk2dCamera camera)
	{
		var size = new tk2dSpriteCollectionSize();
		if (camera != null) size.pixelsPerMeter = camera.CameraSettings.orthographicPixelsPerMeter;
		return size;
	}
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	// Names set on a sprite without a collection share this table, so their ids stay comparable.
	static readonly List<string> looseNames = new List<string>();

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId = -1;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	public bool mIgnoreMaterialChange;

	public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int SortingOrder { get { return renderer.sortingOrder; } set { renderer.sortingOrder = value; } }

	public bool FlipX
	{
		get { return _scale.x < 0; }
		set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
	}

	public bool FlipY
	{
		get { return _scale.y < 0; }
		set { _scale.y = value ? -Mathf.Abs(_scale.y) : Mathf.Abs(_scale.y); }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection != null) return collection.Definition(_spriteId);
			return _spriteId >= 0 && _spriteId < looseNames.Count ? new tk2dSpriteDefinition { name = looseNames[_spriteId] } : null;
		}
	}

	public int GetSpriteIdByName(string name)
	{
		if (collection != null) return collection.IdFor(name);
		int id = looseNames.IndexOf(name);
		if (id < 0) { looseNames.Add(name); id = looseNames.Count - 1; }
		return id;
	}

	public bool SetSprite(string spriteName)
	{
		_spriteId = GetSpriteIdByName(spriteName);
		// This always returns true, since IdFor or the shared table adds a missing name; tk2d
		// returns false when the name is not found.
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		SetSprite(spriteName);
	}

	/// <summary>
	/// The body is empty here, whereas tk2d's Build regenerates the sprite's mesh.
	/// </summary>
	public virtual void Build() { }
}

public class tk2dSprite : tk2dBaseSprite
{
	public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName)
	{
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SetSprite(spriteCollection, spriteName);
		return sprite;
	}

	// One collection holding the texture as its only sprite, on its own object, as tk2d makes it.
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		// size, region and anchor are ignored in this stub; tk2d uses them to cut the sprite from
		// the texture and to set its scale and pivot.
		var data = new GameObject("SpriteFromTexture").AddComponent<tk2dSpriteCollectionData>();
		data.SetNames(texture.name);
		data.textures = new Texture[] { texture };
		var go = new GameObject("Sprite");
		AddComponent(go, data, texture.name);
		return go;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipTopRight = Vector2.one;
}
