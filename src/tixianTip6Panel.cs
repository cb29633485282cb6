/*
 * Popup that tells the user a requirement is not yet met, showing current and required values.
 * Callers set type, curr and count and then call init to refresh the text. Either button plays the
 * click effect, hides the panel and calls UtilsTools.showInsertVideoDot with "25".
 */
using UnityEngine;
using UnityEngine.UI;

public class tixianTip6Panel : MonoBehaviour
{
    public static tixianTip6Panel Instance;
    public int type;//1 花园   2  打卡
    public int curr;//当前值
    public int count;//总数值
    private Button closeButton;
    private Button okButton;
    private Text tipsText;
    void Awake()
    {
        Instance = this;
        closeButton = this.transform.Find("bg/close").GetComponent<Button>();
        okButton = this.transform.Find("bg/ok").GetComponent<Button>();
        tipsText = this.transform.Find("bg/Image/Text").GetComponent<Text>();
        closeButton.onClick.AddListener(OnClickClose);
        okButton.onClick.AddListener(OnClickClose);
    }
    /// <summary>
    /// Must run after the public fields are set, since it reads them once. For example, type 1,
    /// curr 3 and count 5 give "花园等级不足（3/5）". Any type other than 1 shows the check-in text.
    /// </summary>
    public void init()
    {
        if (type == 1)
            tipsText.text = "花园等级不足（" + curr + "/" + count+ "）";
        else
            tipsText.text = "打卡天数不足（" + curr + "/" + count + "）"; ;
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        this.gameObject.SetActive(false);
        UtilsTools.showInsertVideoDot("25");

    }
}
