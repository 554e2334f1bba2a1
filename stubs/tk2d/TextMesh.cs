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

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] int _sortingOrder;
	public int maxChars = 16;
	public tk2dFontData font;

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }
	public int SortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

	// Estimated from the line count and the longest line, at half the line height per character.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, line.Length);
		float h = font != null ? font.lineHeight : 32f;
		return new Bounds(Vector3.zero, new Vector3(longest * h * 0.5f, lines.Length * h, 0));
	}
}
