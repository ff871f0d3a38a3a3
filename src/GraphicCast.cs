/*
 * UI graphic whose mesh is emptied after the base class builds it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicCast : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        base.OnPopulateMesh(vh);
        // Clear the generated mesh
        vh.Clear();
    }
}
