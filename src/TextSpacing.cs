/*
 * Widens the letter spacing of a UI Text by moving glyph vertices in its mesh. It splits the text
 * at newlines, maps each line to a Line range in the six-vertex stream, and shifts each character
 * right by its index within the line times _textSpacing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
	public float _textSpacing = 1;
	public override void ModifyMesh(VertexHelper vh)
	{
		if(!IsActive() || vh.currentVertCount == 0)
		{
			return;
		}

		Text text = GetComponent<Text>();
		if (text == null)
		{
            Weldenex.Debug.LogError("Missing Text component");
			return;
		}

		List<UIVertex> stream = new List<UIVertex>();
		var indexCount = vh.currentIndexCount;

		vh.GetUIVertexStream(stream);
		var lines = text.text.Split('\n');
		var lineArray = new Line[lines.Length];
		for(int i = 0; i < lineArray.Length; ++i)
		{
			if( i == 0)
			{
				// The first line and every middle line count one extra character for the newline;
				// a later last line does not.
				lineArray[i] = new Line(0, lines[i].Length+1);
			}
			else if( i > 0 && i < lineArray.Length-1)
			{
				lineArray[i] = new Line(lineArray[i-1].EndVertexIndex+1, lines[i].Length+1);
			}
			else
			{
				lineArray[i] = new Line(lineArray[i-1].EndVertexIndex+1, lines[i].Length);
			}

		}

		for (var i = 0; i < lineArray.Length; ++i)
		{
			// Starting six vertices in leaves the line's first character in place; the third
			// character moves by 2*_textSpacing.
			for(var j = lineArray[i].StartVertexIndex+6; j <= lineArray[i].EndVertexIndex; ++j)
			{
				if(j >= 0 && j < stream.Count)
				{
					var v = stream[j];
					v.position += new Vector3(_textSpacing * ((j-lineArray[i].StartVertexIndex)/6), 0,0);
					stream[j] = v;

					// The stream holds two triangles per quad while the helper holds four vertices
					// per quad. Stream slots 0 to 2 map to quad vertices 0 to 2 and slot 4 maps to
					// vertex 3, so stream index 10 writes helper vertex 7.
					if(j%6 <= 2)
					{
						vh.SetUIVertex(v, j / 6 * 4 + j % 6);
					}
					if(j%6 == 4)
					{
						vh.SetUIVertex(v, j / 6 * 4 + j % 6 - 1);
					}
				}
			}
		}
	}
}
