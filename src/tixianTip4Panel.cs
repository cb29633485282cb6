/*
 * Simple notice popup whose close and OK buttons both play the click effect, hide the panel and
 * call UtilsTools.showInsertVideoDot with "23"; Instance points at the most recently awakened
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class tixianTip4Panel : MonoBehaviour
{
    private Button closeButton;
    private Button okButton;
    public static tixianTip4Panel Instance;
    void Awake()
    {
        Instance = this;
        closeButton = this.transform.Find("bg/close").GetComponent<Button>();
        okButton = this.transform.Find("bg/ok").GetComponent<Button>();
        closeButton.onClick.AddListener(OnClickClose);
        okButton.onClick.AddListener(OnClickClose);
    }
    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        this.gameObject.SetActive(false);
        UtilsTools.showInsertVideoDot("23");

    }
}
