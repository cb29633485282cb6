/*
 * Lays out a vertical list of rows. A UIWarpContentItem moves itself to the position UIWarpContent
 * computes for its index, optionally resizes to that index's ItemInfo height, then hands itself to
 * the onInitializeItem callback so the caller can fill it.
 */
using UnityEngine;
using UnityEngine.UI;
public class ItemInfo
{
    private int height;
    private int width;
    public ItemInfo(int width, int height)
    {
        this.width = width;
        this.height = height;
    }
    public int Height
    {
        get
        {
            return height;
        }
        set
        {
            height = value;
        }
    }
    public int Width
    {
        get
        {
            return width;
        }
        set
        {
            width = value;
        }
    }
}
[DisallowMultipleComponent]
public class UIWarpContentItem : MonoBehaviour {
/// <summary>
/// The data index set through Index moves and refreshes the row; SetIndex only stores it.
/// </summary>
private int index;
private UIWarpContent warpContent;
	void OnDestroy () {
        warpContent = null;
    }
	public UIWarpContent WarpContent
    {
        set
        {
            warpContent = value;
        }
    }
	public void SetIndex(int _index)
	{
		index=_index;
	}
	public int Index
	{
		get{
			return index;
		}
		// WarpContent must be assigned before this setter runs, because it reads warpContent at
		// once.
		set {
			index = value;

			transform.localPosition = warpContent.getLocalPositionByIndex (index);

            // Pads single digits, so 7 becomes "07"; a negative index such as -1 becomes "0-1".
            gameObject.name = index < 10 ? ("0" + index) : ("" + index);
            // Negative indices are positioned and renamed but not resized or passed to the
            // callback.
            if (warpContent.onInitializeItem != null && index >= 0)
            {
                if (warpContent.differItem)
                {
                    RectTransform r = gameObject.transform as RectTransform;
                    // The width is kept and only the height comes from InfoList, which must hold
                    // an entry at index.
                    r.sizeDelta = new Vector2(r.sizeDelta.x,warpContent.InfoList[index].Height);
                }
                warpContent.onInitializeItem(gameObject, index);
            }
		}
	}
}
/// <summary>
/// The scrolling list that UIWarpContentItem places itself in: rows stand one under another, each
/// as high as its InfoList entry when differItem is on, else as high as the first entry.
/// </summary>
public class UIWarpContent : MonoBehaviour {
	public delegate void OnInitializeItem(GameObject go, int dataIndex);
	public OnInitializeItem onInitializeItem;
	public bool differItem;
	public System.Collections.Generic.List<ItemInfo> InfoList = new System.Collections.Generic.List<ItemInfo>();
	public Vector3 getLocalPositionByIndex(int index)
	{
		// The first entry's height is the fallback row height, or 0 when InfoList is empty.
		float rowHeight = InfoList.Count > 0 ? InfoList[0].Height : 0;
		float y = 0;
		// Stacks the heights of all earlier rows downward. With heights 100, 50, 80 and differItem
		// on, index 2 gives y = -150; with it off, -200.
		for (int i = 0; i < index; i++)
		{
			y -= differItem && i < InfoList.Count ? InfoList[i].Height : rowHeight;
		}
		// The loop does nothing for a negative index; -1 with a row height of 100 places the row
		// at +100, above the first row.
		if (index < 0)
		{
			y = -index * rowHeight;
		}
		return new Vector3(0, y, 0);
	}
}
