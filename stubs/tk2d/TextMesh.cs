// Stands in for 2D Toolkit (tk2d): text meshes and fonts, as state (text, colour, order); nothing is drawn.
using System;
using UnityEngine;

[Serializable]
public class tk2dFontData
{
	public float lineHeight = 32f;
}

public class tk2dFont : MonoBehaviour
{
	public tk2dFontData data = new tk2dFontData();
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	public int maxChars = 16;
	public int wordWrapWidth;
	public float Spacing;
	public tk2dFontData font;

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }
	public int SortingOrder { get { return renderer.sortingOrder; } set { renderer.sortingOrder = value; } }

	// Estimated: half the line height per character plus Spacing, lines broken at wordWrapWidth.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		float h = font != null ? font.lineHeight : 32f, advance = Math.Max(h * 0.5f + Spacing, 0.01f);
		int perLine = wordWrapWidth > 0 ? Math.Max(1, (int)(wordWrapWidth / advance)) : int.MaxValue;
		int lines = 0, longest = 0;
		foreach (string line in (str ?? "").Split('\n'))
		{
			lines += line.Length <= perLine ? 1 : (line.Length + perLine - 1) / perLine;
			longest = Math.Max(longest, Math.Min(line.Length, perLine));
		}
		return new Bounds(Vector3.zero, new Vector3(longest * advance, lines * h, 0));
	}
}
