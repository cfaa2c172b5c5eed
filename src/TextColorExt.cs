/*
 * A UI mesh effect that recolours a graphic's vertices. With isMid set, each quad is split into
 * two quads by adding two midpoint vertices coloured with color, so the colour runs from the
 * original edges to color at the middle. Otherwise, each vertex is blended from the first vertex's
 * colour toward color by its position within the mesh bounds, either vertically or horizontally as
 * set by mDirection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextColorExt : BaseMeshEffect
{
    [SerializeField] Color color = Color.white;
    [SerializeField] bool isMid = true;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        if (vh.currentVertCount == 0)
        {
            return;
        }

        #region 

        if (isMid)
        {
            List<UIVertex> result = new List<UIVertex>();
            // Reads four vertices per quad and assumes that the vertex count is a multiple of
            // four.
            for (int i = 0; i < vh.currentVertCount; i += 4)
            {
                UIVertex v = new UIVertex();
                UIVertex v2 = new UIVertex();
                UIVertex v3 = new UIVertex();
                UIVertex v4 = new UIVertex();
                vh.PopulateUIVertex(ref v, i);
                vh.PopulateUIVertex(ref v2, i + 1);
                vh.PopulateUIVertex(ref v3, i + 2);
                vh.PopulateUIVertex(ref v4, i + 3);

                UIVertex v5 = new UIVertex();
                // v5 is the midpoint of edge v2–v3 and v6 the midpoint of edge v4–v, so the cut
                // joins the middles of two opposite edges. Only uv0, normal and tangent are set,
                // and the other UV channels stay at their defaults.
                v5.position = (v2.position + v3.position) / 2;
                v5.uv0 = (v2.uv0 + v3.uv0) / 2;
                v5.color = color;
                v5.normal = v.normal;
                v5.tangent = v.tangent;

                UIVertex v6 = new UIVertex();
                v6.position = (v.position + v4.position) / 2;
                v6.uv0 = (v.uv0 + v4.uv0) / 2;
                v6.color = color;
                v6.normal = v.normal;
                v6.tangent = v.tangent;

                // Six vertices per quad, in the order v, v2, v5, v3, v4, v6. The index loop below
                // relies on this order.
                result.Add(v);
                result.Add(v2);
                result.Add(v5);
                result.Add(v3);
                result.Add(v4);
                result.Add(v6);
            }
            List<int> triangles = new List<int>();
            for (int i = 0; i < result.Count; i += 6)
            {
                // Triangles (0,1,2) and (0,2,5) form the half v, v2, v5, v6, and triangles (2,3,4)
                // and (2,4,5) form the half v5, v3, v4, v6. The two halves share the edge v5–v6.
                triangles.Add(i);
                triangles.Add(i + 1);
                triangles.Add(i + 2);

                triangles.Add(i);
                triangles.Add(i + 2);
                triangles.Add(i + 5);

                triangles.Add(i + 2);
                triangles.Add(i + 3);
                triangles.Add(i + 4);

                triangles.Add(i + 2);
                triangles.Add(i + 4);
                triangles.Add(i + 5);
            }
            vh.Clear();
            vh.AddUIVertexStream(result, triangles);
            return;
        }
        #endregion


        List<UIVertex> vertices = new List<UIVertex>();
        // GetUIVertexStream expands the quads into a triangle list, which is why
        // AddUIVertexTriangleStream rebuilds the mesh at the end.
        vh.GetUIVertexStream(vertices);

        if (vertices == null || vertices.Count == 0)
        {
            return;
        }

        // The gradient starts from the first vertex's colour and ends at color.
        Color topColor = vertices[0].color;
        float minLeft = vertices[0].position.x;
        float maxRight = vertices[0].position.x;
        float maxTop = vertices[0].position.y;
        float minBottom = vertices[0].position.y;
        for (int i = 1, length = vertices.Count; i < length; i++)
        {
            float value = vertices[i].position.y;
            if (value > maxTop)
            {
                maxTop = value;
            }
            else if (value < minBottom)
            {
                minBottom = value;
            }

            float right = vertices[i].position.x;
            if (right > maxRight)
            {
                maxRight = right;
            }
            else if (right < minLeft)
            {
                minLeft = right;
            }
        }

        for (int i = 0, length = vertices.Count; i < length; i++)
        {
            UIVertex vertex = vertices[i];
            float ratio = 0;
            if (Direction.Vertical == mDirection)
            {
                // For example, with minBottom 0 and maxTop 20, a vertex at y 5 gets ratio 0.25 and
                // moves a quarter of the way to color. The lowest vertices keep topColor, and the
                // highest get color.
                ratio = (vertex.position.y - minBottom) / (maxTop - minBottom);
            }
            else
            {
                ratio = (vertex.position.x - minLeft) / (maxRight - minLeft);
            }

            vertex.color = Color.Lerp(topColor, color, ratio);
            vertices[i] = vertex;
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(vertices);
    }

    private enum Direction
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Defaults to Vertical, the first enum value. It is read only when isMid is off.
    /// </summary>
    [SerializeField]
    private Direction mDirection;//标识渐变的方向
}
