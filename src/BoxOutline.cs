using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Outline drawn as four copies of the graphic, shifted by effectDistance to each corner and
/// tinted with effectColor, under the graphic itself.
/// </summary>
public class BoxOutline : ModifiedShadow
{
    public override void ModifyVertices(List<UIVertex> verts)
    {
        int count = verts.Count;
        Vector2 d = effectDistance;
        Vector2[] offsets = { new Vector2(d.x, d.y), new Vector2(d.x, -d.y), new Vector2(-d.x, d.y), new Vector2(-d.x, -d.y) };
        var result = new List<UIVertex>(count * (offsets.Length + 1));
        for (int o = 0; o < offsets.Length; o++)
        {
            for (int i = 0; i < count; i++)
            {
                UIVertex v = verts[i];
                v.position += new Vector3(offsets[o].x, offsets[o].y, 0f);
                Color32 c = effectColor;
                // With useGraphicAlpha the copy fades along with the graphic.
                if (useGraphicAlpha)
                {
                    c.a = (byte)(c.a * verts[i].color.a / 255);
                }
                v.color = c;
                result.Add(v);
            }
        }
        result.AddRange(verts);
        verts.Clear();
        verts.AddRange(result);
    }
}
