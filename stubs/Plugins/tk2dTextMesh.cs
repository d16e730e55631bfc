// Stand-in for 2D Toolkit's text mesh: it keeps the text and its settings; no mesh is drawn, Commit does nothing else.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	// Size of one glyph at scale 1, for estimated bounds (no font is here to measure).
	private const float _GLYPH_SIZE = 32f;

	public string text = string.Empty;
	public Color color = Color.white;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public Vector3 scale = Vector3.one;
	public string SortingLayer = "Default";
	public int SortingOrder;
	public float LineSpacing;
	public bool formatting;
	public int wordWrapWidth;
	public int maxChars;

	public void Commit() {}

	// Local bounds of pText laid out in fixed-size glyphs around the anchor.
	public Bounds GetEstimatedMeshBoundsForString(string pText)
	{
		string[] lines = pText.Split('\n');
		int longest = 0;
		foreach (string line in lines) if (line.Length > longest) longest = line.Length;

		float width = longest * _GLYPH_SIZE * scale.x;
		float height = (lines.Length * _GLYPH_SIZE + (lines.Length - 1) * LineSpacing) * scale.y;
		string a = anchor.ToString();
		// With LowerLeft, two lines of 3 and 5 characters at scale 1 and no spacing give a 160 by
		// 64 box centred at (80, 32).
		float x = a.EndsWith("Left") ? width / 2f : a.EndsWith("Right") ? -width / 2f : 0f;
		float y = a.StartsWith("Upper") ? -height / 2f : a.StartsWith("Lower") ? height / 2f : 0f;
		return new Bounds(new Vector3(x, y, 0f), new Vector3(width, height, 0f));
	}
}
