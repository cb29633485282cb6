/*
 * An invisible UI Image whose clickable area is the shape of the attached PolygonCollider2D
 * instead of its rectangle.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(PolygonCollider2D))]
public class NonRectangularButtonImage : Image
{
    private PolygonCollider2D areaPolygon;
    protected NonRectangularButtonImage()
    {
        useLegacyMeshGeneration = true;
    }
    PolygonCollider2D Polygon
    {
        get
        {
            if (areaPolygon != null)
                return areaPolygon;
            areaPolygon = GetComponent<PolygonCollider2D>();
            return areaPolygon;
        }
    }
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Clearing the helper emits no vertices, so nothing is drawn while raycasts still reach
        // this Graphic.
        vh.Clear();
    }
    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // Converts the screen point to world space with the event camera and accepts the hit only
        // if the collider contains that point.
        return Polygon.OverlapPoint(eventCamera.ScreenToWorldPoint(screenPoint));
    }
}
