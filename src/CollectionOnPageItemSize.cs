/*
 * The other part of the collection card: the world size of the picture put on the card, as the box
 * round the rects of the picture and its children. GetRealSize measures a new picture and keeps its
 * rects; GetRealSizeAfterScale measures them again once the picture is scaled and gives the box's
 * center, which the card moves onto its image container.
 */
using System.Linq;
using UnityEngine;

public partial class CollectionOnPageItem
{
    private Transform mPicture;

    private Vector2 GetRealSize(Transform picture, out Vector2 leftBottomCorner)
    {
        mPicture = picture;
        mRectList = picture.GetComponentsInChildren<RectTransform>(true).ToList();
        Rect box = GetPictureBox();
        leftBottomCorner = new Vector2(box.xMin, box.yMin);
        return box.size;
    }

    private Vector2 GetRealSizeAfterScale(out Vector2 center)
    {
        Rect box = GetPictureBox();
        center = mRectList.Count > 0 ? GetCenter(box) : (Vector2)mPicture.position;
        return box.size;
    }

    /// <summary>
    /// The world box round the picture's rects; empty when the picture has none.
    /// </summary>
    private Rect GetPictureBox()
    {
        if (mRectList.Count == 0)
        {
            return new Rect();
        }
        float maxX = float.MinValue, minX = float.MaxValue, maxY = float.MinValue, minY = float.MaxValue;
        foreach (RectTransform rect in mRectList)
        {
            CalcMaxCorners(GetWorldRect(rect), ref maxX, ref minX, ref maxY, ref minY);
        }
        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }
}
