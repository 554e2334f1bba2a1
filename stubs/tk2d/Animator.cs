// Stands in for 2D Toolkit (tk2d): sprite animation clips and the animator, advanced by the frame loop; nothing is drawn.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	/// <summary>
	/// Only Loop and Once exist in this stub; tk2d's clip also has other wrap modes, such as
	/// PingPong.
	/// </summary>
	public enum WrapMode { Loop, Once }

	public string name = "Default";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;

	// The copy gets frames of its own, so reordering them leaves the source alone.
	public void CopyFrom(tk2dSpriteAnimationClip source)
	{
		name = source.name;
		fps = source.fps;
		wrapMode = source.wrapMode;
		frames = Array.ConvertAll(source.frames, f => new tk2dSpriteAnimationFrame { spriteCollection = f.spriteCollection, spriteId = f.spriteId });
	}
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return Array.Find(clips, c => c != null && c.name == name);
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField] tk2dSpriteAnimation library;
	public int defaultClipId;
	public bool playAutomatically;
	[NonSerialized] public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	[NonSerialized] tk2dSpriteAnimationClip currentClip;
	[NonSerialized] float clipTime;   // in frames
	[NonSerialized] int currentFrame;
	[NonSerialized] bool playing;

	public tk2dSpriteAnimation Library { get { return library; } set { library = value; } }
	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
	public int CurrentFrame { get { return currentFrame; } }

	public tk2dSpriteAnimationClip DefaultClip
	{
		get { return library != null && defaultClipId >= 0 && defaultClipId < library.clips.Length ? library.clips[defaultClipId] : null; }
	}

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return library != null ? library.GetClipByName(name) : null;
	}

	public void Play() { Play(currentClip ?? DefaultClip); }

	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null) Debug.LogWarning("Unable to find clip named '" + name + "' in library");
		else Play(clip);
	}

	// A clip that is already playing goes on; PlayFromFrame restarts it.
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip != null && !(playing && clip == currentClip)) PlayFromFrame(clip, 0);
	}

	public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
	{
		if (clip == null) return;
		currentClip = clip;
		playing = true;
		clipTime = frame;
		SetFrame(frame);
	}

	public bool IsPlaying(string name) { return playing && currentClip != null && currentClip.name == name; }

	public bool IsPlaying(tk2dSpriteAnimationClip clip) { return playing && clip != null && clip == currentClip; }

	public void StopAndResetFrame()
	{
		playing = false;
		clipTime = 0;
		if (currentClip != null) SetFrame(0);
	}

	void Start()
	{
		if (playAutomatically) Play(DefaultClip);
	}

	void Update()
	{
		if (!playing || currentClip == null) return;
		int n = currentClip.frames.Length;
		clipTime += Time.deltaTime * currentClip.fps;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime >= n)
		{
			SetFrame(n - 1);
			playing = false;
			if (AnimationCompleted != null) AnimationCompleted(this, currentClip);
		}
		else if (n > 0) SetFrame((int)clipTime % n);
	}

	void SetFrame(int frame)
	{
		if (frame < 0 || frame >= currentClip.frames.Length) return;
		currentFrame = frame;
		tk2dSpriteAnimationFrame f = currentClip.frames[frame];
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite == null || f == null) return;
		if (f.spriteCollection != null) sprite.Collection = f.spriteCollection;
		sprite.spriteId = f.spriteId;
	}
}
