/*
 * Runs a countdown for one garden plot identified by gardenID. Init fetches the plot's
 * "huayuan/map_one" data, stores the flower id, the total and remaining seconds, and then unpauses
 * the countdown. Update counts time_cur down each frame, shows it as hh:mm:ss, and refreshes the
 * fill image about once a second. When the time runs out, Update calls Init(true) and hides the
 * object. The reply then tells gardenPanel which status the plot moves to and may advance the
 * guide. gardenID must be set before Init is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class TimeCtrl : MonoBehaviour
{
    private Text timeText;
    private Image image;
    /// <summary>
    /// Starts paused, and Init pauses again until its reply arrives. A failed request leaves the
    /// countdown stopped.
    /// </summary>
    private bool isStop = true;

    /// <summary>
    /// Set in Awake, so it points to the most recently awoken instance.
    /// </summary>
    public static TimeCtrl Instance;
    /// <summary>
    /// Total seconds of the phase. It is used as the denominator for the fill ratio.
    /// </summary>
    public float time_count;
    public float time_cur;
    public int gardenID;
    public int flowerID;
    /// <summary>
    /// Seconds left until the next fill refresh.
    /// </summary>
    private float timeInterVal = 1.0f;
    private void Awake()
    {
        Instance = this;
        timeText = transform.Find("time").GetComponent<Text>();
        image = transform.Find("Image").GetComponent<Image>();
    }

    private void Update()
    {
        // While paused, no time passes and no end-of-countdown request is sent.
        if (isStop) return;
        if (time_cur > 0)
        {
            time_cur -= Time.deltaTime;
            timeText.text = FormatTime((int)time_cur);
            if (timeInterVal > 0)
            {
                timeInterVal -= Time.deltaTime;
            }
            else
            {
                // With time_count 3600 and time_cur 900, the fill becomes 0.75.
                image.fillAmount = (time_count - time_cur) / time_count;
                timeInterVal = 1.0f;
            }
        }
        else
        {
            // Init sets isStop first, so if the object is shown again before the reply arrives,
            // Update will not request again.
            Init(true);
            gameObject.SetActive(false);
        }
    }

    public void Init(bool checkBug = false)
    {
        isStop = true;
        var post_data = new Dictionary<string, string>();
        post_data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // Selects which garden plot's data the server returns.
        post_data.Add("loc", (gardenID).ToString());
        APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "huayuan/map_one", post_data, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var json = JSON.Parse(responseText);
                var data = json["data"];
                flowerID = (int)data["map"]["c_id"];
                time_count = (float)data["map"]["finish_sec_count"];
                time_cur = (float)data["map"]["finish_sec"];
                // Only the end-of-countdown call checks the reply's is_bug flag and changes the
                // plot's status.
                if (checkBug)
                {
                    if ((bool)data["map"]["is_bug"])
                    {
                        // Passes status 6 with the flower id and the hua_name when is_bug is true,
                        // and status 7 otherwise.
                        gardenPanel.Instance.ChangeGardenStatus(gardenPanel.Instance.gardenTrans[gardenID], 6, -1, gardenID, flowerID, false, (string)data["map"]["hua_name"]);
                    }
                    else
                    {
                        gardenPanel.Instance.ChangeGardenStatus(gardenPanel.Instance.gardenTrans[gardenID], 7, -1, gardenID);
                        // Unless the guide value is 5, shows the guide's fourth child, points the
                        // guide at guideList[3], and calls the guide's Init after 0.1 seconds.
                        if (Singleton<ApplicationData>.Instance.hasFinishGuide != 5)
                        {
                            mainPanel.Instance.guidePanel.transform.GetChild(1).gameObject.SetActive(false);
                            mainPanel.Instance.guidePanel.transform.GetChild(2).gameObject.SetActive(false);
                            mainPanel.Instance.guidePanel.transform.GetChild(3).gameObject.SetActive(true);
                            mainPanel.Instance.guidePanel.GetComponent<Guide>().target = mainPanel.Instance.guideList[3];
                            mainPanel.Instance.guidePanel.GetComponent<Guide>().Invoke("Init", 0.1f);
                        }
                    }
                }
                // Restarts the countdown with the fetched values, whether or not checkBug was set.
                isStop = false;
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Pads each part to at least two digits without limiting hours. For example, 3725 gives 1
    /// hour, (3725 - 3600) / 60 = 2 minutes and 5 seconds, so "01:02:05". 360000 seconds gives
    /// "100:00:00".
    /// </summary>
    private string FormatTime(int totalSeconds)
    {
        int hours = totalSeconds / 3600;
        string hour = hours < 10 ? "0" + hours : hours.ToString();
        int minutes = (totalSeconds - hours * 3600) / 60;
        string minute = minutes < 10 ? "0" + minutes : minutes.ToString();
        int seconds = totalSeconds - hours * 3600 - minutes * 60;
        string sencond = seconds < 10 ? "0" + seconds : seconds.ToString();
        string strTime = string.Format("{0}:{1}:{2}", hour, minute, sencond);
        return strTime;
    }
}
