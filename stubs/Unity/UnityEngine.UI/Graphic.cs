// Stand-in for UnityEngine.UI's graphics (com.unity.ugui): Graphic, MaskableGraphic, Text, Image,
// RawImage, Mask, mesh effects (BaseMeshEffect, VertexHelper, UIVertex). They keep what the code sets;
// nothing is drawn, so no mesh is built and ModifyMesh is never called by the stand-in.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public bool resizeTextForBestFit { get; set; }
        public override string ToString() => m_Text;
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    // The vertices and triangle indices of a graphic's mesh, as plain lists.
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => verts.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            if (verts != null) this.verts.AddRange(verts);
            if (indices != null) this.indices.AddRange(indices);
        }
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int n = this.verts.Count, count = verts.Count - verts.Count % 3;
            for (int i = 0; i < count; i++) { this.verts.Add(verts[i]); indices.Add(n + i); }
        }
        // One vertex per triangle corner, as Unity's GetUIVertexStream.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }
    }
}
