/*
 * Notice popup like the others, without a static Instance: either button plays the click effect,
 * hides the panel and calls UtilsTools.showInsertVideoDot with "24".
 */
using UnityEngine;
using UnityEngine.UI;

public class tixianTip5Panel : MonoBehaviour
{
    private Button closeButton;
    private Button okButton;
    void Awake()
    {
        closeButton = this.transform.Find("bg/close").GetComponent<Button>();
        okButton = this.transform.Find("bg/ok").GetComponent<Button>();
        closeButton.onClick.AddListener(OnClickClose);
        okButton.onClick.AddListener(OnClickClose);
    }
    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        this.gameObject.SetActive(false);
        UtilsTools.showInsertVideoDot("24");

    }
}
