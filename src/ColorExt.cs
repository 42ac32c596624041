/*
 * Recolors a UI graphic's mesh toward the serialized color, in one of two modes chosen by isMid.
 * With isMid set, each quad is split down its middle, and the two new middle vertices take the
 * color, so the original corner colors fade toward a colored center line. Otherwise the whole
 * vertex stream is shaded by position across its bounding box. The shading runs from the first
 * vertex's color at the bottom or left to the serialized color at the top or right.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ColorExt : BaseMeshEffect
{

    private enum Direction
    {
        Vertical,
        Horizontal,
    }

    [SerializeField]
    private Direction mDirection = Direction.Vertical;

    [SerializeField]
    private Color color = Color.white;

    /// <summary>
    /// Chooses the split-quad mode; mDirection is read only when this is false.
    /// </summary>
    [SerializeField]
    private bool isMid = true;

    public override void ModifyMesh (VertexHelper vh)
    {
        if (!this.IsActive())
            return;

        if(vh.currentVertCount == 0)
        {
            return;
        }

        if (isMid)
        {
            List<UIVertex> vertexs = new List<UIVertex>();
            // Reads the mesh as consecutive groups of four vertices, one quad each, so the vertex
            // count is expected to be a multiple of four.
            for (int i = 0; i < vh.currentVertCount; i += 4)
            {
                UIVertex left = new UIVertex();
                UIVertex top = new UIVertex();
                UIVertex right = new UIVertex();
                UIVertex bottom = new UIVertex();
                vh.PopulateUIVertex(ref left, i);
                vh.PopulateUIVertex(ref top, i + 1);
                vh.PopulateUIVertex(ref right, i + 2);
                vh.PopulateUIVertex(ref bottom, i + 3);
                // The two middle vertices sit halfway along the top-to-right and left-to-bottom
                // edges, with position and uv0 averaged; other UV channels keep their defaults.
                UIVertex mid1 = new UIVertex();
                mid1.position = (top.position + right.position) / 2;
                mid1.uv0 = (top.uv0 + right.uv0) / 2;
                mid1.color = color;
                mid1.normal = left.normal;
                mid1.tangent = left.tangent;
                UIVertex mid2 = new UIVertex();
                mid2.position = (left.position + bottom.position) / 2;
                mid2.uv0 = (left.uv0 + bottom.uv0) / 2;
                mid2.color = color;
                mid2.normal = left.normal;
                mid2.tangent = left.tangent;
                vertexs.Add(left);
                vertexs.Add(top);
                vertexs.Add(mid1);
                vertexs.Add(right);
                vertexs.Add(bottom);
                vertexs.Add(mid2);
            }


            List<int> indexBuffer = new List<int>();

            // Each six-vertex group becomes four triangles: left-top-mid1, left-mid1-mid2,
            // mid1-right-bottom and mid1-bottom-mid2, covering the quad as two halves joined at
            // the middle line.
            for (int i = 0; i < vertexs.Count; i += 6)
            {
                indexBuffer.Add(i);
                indexBuffer.Add(i + 1);
                indexBuffer.Add(i + 2);
                indexBuffer.Add(i);
                indexBuffer.Add(i + 2);
                indexBuffer.Add(i + 5);
                indexBuffer.Add(i + 2);
                indexBuffer.Add(i + 3);
                indexBuffer.Add(i + 4);
                indexBuffer.Add(i + 2);
                indexBuffer.Add(i + 4);
                indexBuffer.Add(i + 5);
            }

            vh.Clear();
            vh.AddUIVertexStream(vertexs, indexBuffer);
        }
        else
        {
            List<UIVertex> vertexs = new List<UIVertex>();
            vh.GetUIVertexStream(vertexs);

            if (vertexs == null || vertexs.Count == 0)
                return;

            // The gradient starts from the first stream vertex's color, not from each vertex's own
            // color.
            Color newColor = vertexs[0].color;
            float bottomY = vertexs[0].position.y;
            float topY = vertexs[0].position.y;
            float leftX = vertexs[0].position.x;
            float rightX = vertexs[0].position.x;
            for (int i = 1; i < vertexs.Count; i++)
            {
                float y = vertexs[i].position.y;
                float x = vertexs[i].position.x;
                if (y > topY)
                {
                    topY = y;
                }
                else if (y < bottomY)
                {
                    bottomY = y;
                }
                if (x > rightX)
                {
                    rightX = x;
                }
                else if (x < leftX)
                {
                    leftX = x;
                }
            }

            for (int i = 0; i < vertexs.Count; i++)
            {
                UIVertex v = vertexs[i];
                float interpolate = 0;
                if (mDirection == Direction.Vertical)
                {
                    // Example: bottomY 0, topY 100 and a vertex at y 25 give 0.25, a color one
                    // quarter of the way from newColor to color.
                    interpolate = (v.position.y - bottomY) / (topY - bottomY);
                }
                else
                {
                    interpolate = (v.position.x - leftX) / (rightX - leftX);
                }

                v.color = Color.Lerp(newColor, color, interpolate);
                vertexs[i] = v;
            }

            vh.Clear();
            // GetUIVertexStream returned a triangle list, so it goes back through the
            // triangle-stream call, which needs no index buffer.
            vh.AddUIVertexTriangleStream(vertexs);
        }
    }
}
