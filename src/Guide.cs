using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first-time guide's overlay: Init points its highlight at the target, the Image the current
/// guide step is about.
/// </summary>
public class Guide : MonoBehaviour
{
    public Image target;

    public void Init()
    {
        if (target == null)
        {
            return;
        }
        RectTransform highlight = transform.Find("highlight").GetComponent<RectTransform>();
        highlight.position = target.transform.position;
        highlight.sizeDelta = target.GetComponent<RectTransform>().sizeDelta;
        Debug.Log("Guide points at " + target.name);
    }
}
