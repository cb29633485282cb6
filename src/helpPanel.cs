/*
 * Help popup whose close button, found by name in Start, plays a click sound and hides the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class helpPanel : MonoBehaviour
{
    private Button closeBtn;


    void Start()
    {
        closeBtn = transform.Find("close").GetComponent<Button>();

        closeBtn.onClick.AddListener(OnClickClose);
    }

    void OnClickClose()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
    }
}
