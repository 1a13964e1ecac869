/*
 * Recolours a UI graphic's vertices along one axis, blending two colours by each vertex's place
 * between the outermost vertices. ModifyMesh copies the triangle stream into a list and scans it
 * once to find the extremes. A second pass writes a blended colour into each vertex, and the list
 * then replaces the mesh. Offset moves the blend along the axis.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    public enum Type
    {
        Vertical,
        Horizontal
    }

    [SerializeField]
    public Type GradientType;

    [SerializeField]
	[Range (-1.5f, 1.5f)]
	public float Offset = 0f;

    [SerializeField]
	public Color StartColor = Color.white;

    [SerializeField]
	public Color EndColor = Color.black;

	public override void ModifyMesh(VertexHelper vh)
	{
		// An inactive effect leaves the mesh untouched.
		if (!IsActive ())
		{
            return;				
        }

		var vertexList = new List<UIVertex>();
		vh.GetUIVertexStream(vertexList);

        int nCount = vertexList.Count;
        if (nCount == 0)
        {
            return;
        }

        switch (GradientType)
        {
            case Type.Vertical:
                {
                    // Both extremes start at vertex 0, so the scan starts at index 1.
                    float bottomY = vertexList[0].position.y;
                    float topY = vertexList[0].position.y;
                    float y = 0f;
                    for (int i = nCount - 1; i >= 1; --i)
                    {
                        y = vertexList[i].position.y;
                        if (y > topY)
                        {
                            topY = y;
                        }
                        else if (y < bottomY)
                        {
                            bottomY = y;
                        }
                    }

                    // The reciprocal of the height, so each vertex needs one multiply to get its 0
                    // to 1 position.
                    float uiElementHeight = 1f / (topY - bottomY);
                    for (int i = nCount - 1; i >= 0; --i)
                    {
                        UIVertex uiVertex = vertexList[i];

                        // Bottom vertices take EndColor and top vertices take StartColor.
                        // Color32.Lerp clamps t to 0..1. Example: for y from -50 to 50, a vertex
                        // at y=0 gets t=0.5. With Offset 0.5 that becomes t=0, pure EndColor.
                        uiVertex.color = Color32.Lerp(EndColor/*bottomColor*/, StartColor/*topColor*/, (uiVertex.position.y - bottomY) * uiElementHeight - Offset);

                        vertexList[i] = uiVertex;
                    }
                }
                break;

            case Type.Horizontal:
                {
                    float leftX = vertexList[0].position.x;
                    float rightX = vertexList[0].position.x;
                    float x = 0f;
                    for (int i = nCount - 1; i >= 1; --i)
                    {
                        x = vertexList[i].position.x;
                        if (x > rightX)
                        {
                            rightX = x;
                        }
                        else if (x < leftX)
                        {
                            leftX = x;
                        }
                    }

                    float uiElementWidth = 1f / (rightX - leftX);
                    for (int i = nCount - 1; i >= 0; --i)
                    {
                        UIVertex uiVertex = vertexList[i];

                        // Left vertices take StartColor and right vertices take EndColor, the
                        // reverse order of the vertical case.
                        uiVertex.color = Color32.Lerp(StartColor/*leftColor*/, EndColor/*rightColor*/, (uiVertex.position.x - leftX) * uiElementWidth - Offset);

                        vertexList[i] = uiVertex;
                    }
                }
                break;

            default:
                break;
        }

		// Writes the recoloured list back as the new triangle stream.
		vh.AddUIVertexTriangleStream(vertexList);
	}
}
