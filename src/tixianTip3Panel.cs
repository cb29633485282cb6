/*
 * Shows a withdrawal-wait popup that counts down from five minutes and hides itself when the time
 * reaches zero. Either button plays the click effect, hides the panel and calls
 * UtilsTools.showInsertVideoDot with "22". The public time field is not reset on close, so a
 * reopened panel continues from where it stopped, and one that has expired hides again on its next
 * Update.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class tixianTip3Panel : MonoBehaviour
{
    private Button closeBtn;
    private Button jixuBtn;
    private Text timeText;
    public static tixianTip3Panel Instance;
    /// <summary>
    /// 5 * 60 = 300 seconds.
    /// </summary>
    public float time = 5 * 60;
    void Awake()
    {
        Instance = this;
        closeBtn = this.transform.Find("bg/close").GetComponent<Button>();
        jixuBtn = this.transform.Find("bg/jixu").GetComponent<Button>();
        timeText = this.transform.Find("bg/time").GetComponent<Text>();
        closeBtn.onClick.AddListener(OnClickClose);
        jixuBtn.onClick.AddListener(OnClickClose);
    }

    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            // The float is truncated to whole seconds for display; for example, 299.7 shows as
            // "00:04:59".
            timeText.text = FormatTime((int)(time)) + " 后可再次提现";
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        this.gameObject.SetActive(false);
        UtilsTools.showInsertVideoDot("22");
    }
    string FormatTime(int totalSeconds)
    {
        // Splits a count of seconds into zero-padded parts. For example, 3725 becomes 1 hour, 2
        // minutes and 5 seconds, shown as "01:02:05".
        int hours = totalSeconds / 3600;            // 小时数
        string h = hours < 10 ? "0" + hours : hours.ToString();

        int minutes = (totalSeconds - hours * 3600) / 60;   // 分钟数
        string m = minutes < 10 ? "0" + minutes : minutes.ToString();
        int seconds = totalSeconds - hours * 3600 - minutes * 60;
        string s = seconds < 10 ? "0" + seconds : seconds.ToString();
        return string.Format("{0}:{1}:{2}", h , m , s);
    }
}
