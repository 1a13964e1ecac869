// Stand-in for UnityEngine.UI.VertexHelper (Unity UI): a plain list of triangle vertices, no mesh.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();

        // The held triangles, three vertices each.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(vertices);
        }

        // The given triangles become the held ones, as a mesh effect reads, changes and writes back the stream.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null)
                return;
            vertices.Clear();
            vertices.AddRange(verts);
        }
    }
}
