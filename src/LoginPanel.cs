/*
 * Runs the login screen. The accept button hides the agreement tip, the decline button quits the
 * app, and four link buttons open web pages. The login button sends the stored UID to login/uid,
 * saves the uid the server returns, then starts a native login and registers a callback. Only when
 * that callback runs does the panel set the login flags, swap itself for the garden and main
 * panels, and broadcast refresh events so those panels reload their data.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : MonoBehaviour
{
    /// <summary>
    /// This field is not set in the Inspector. Start looks up the child named login, and that child
    /// must have a Button. If the lookup fails, Start throws before btn1 to btn4 get their
    /// listeners.
    /// </summary>
    private Button wxLoginBtn;
    public Button btn1;
    public Button btn2;
    public Button btn3;
    public Button btn4;
    public Button agreeBtn;
    public Button desAgreeBtn;
    public GameObject tipObj;
    void Start()
    {
        agreeBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayEffectAudio("click");
            tipObj.SetActive(false);
        });
        desAgreeBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayEffectAudio("click");
            // Declining ends the app through Application.Quit, which does nothing when running in
            // the editor.
            Application.Quit();
        });
        wxLoginBtn = transform.Find("login").GetComponent<Button>();
        wxLoginBtn.onClick.AddListener(OnClickWxLoginBtn);
        // btn1 and btn3 open the same page, and btn2 and btn4 open the same other page.
        btn1.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayEffectAudio("click");
            Application.OpenURL("http://api.garden-game.example/huayuan_unity/web/user?app=%E5%9B%9B%E5%AD%A3%E8%8A%B1%E5%9B%AD");
        });
        btn2.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayEffectAudio("click");
            Application.OpenURL("http://api.garden-game.example/huayuan_unity/web/app_privacy?app=%E5%9B%9B%E5%AD%A3%E8%8A%B1%E5%9B%AD");
        });
        btn3.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayEffectAudio("click");
            Application.OpenURL("http://api.garden-game.example/huayuan_unity/web/user?app=%E5%9B%9B%E5%AD%A3%E8%8A%B1%E5%9B%AD");
        });
        btn4.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayEffectAudio("click");
            Application.OpenURL("http://api.garden-game.example/huayuan_unity/web/app_privacy?app=%E5%9B%9B%E5%AD%A3%E8%8A%B1%E5%9B%AD");
        });
    }
    void OnEnable()
    {
        // Runs on every activation, so the exposure event is logged again each time the panel is
        // shown.
        UtilsTools.SetDot("曝光-登录-");
    }
    private void OnClickWxLoginBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-登录-微信登录");
        var data = new System.Collections.Generic.Dictionary<string, string>();
        data.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "login/uid", data, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var json = SimpleJSON.JSON.Parse(responseText);
                var userData = json["data"];
                // The uid returned by the server overwrites the one that was sent, so later
                // requests use this value.
                ApplicationData.Instance.UID = userData["uid"];
                NativeHelper.OnWeChatLogin();
                // Assignment, not +=, so this replaces any handler already set on the shared
                // callback object.
                NativeHelperCallBack.Instance.onWechatLoginAction = () =>
                {
                    ApplicationData.Instance.isLogin = 1;
                    ApplicationData.Instance.isFirstLogin = 1;
                    gameObject.SetActive(false);
                    // gardenPanel and mainPanel are found by name among this panel's siblings, so
                    // both must exist under the same parent.
                    transform.parent.Find("gardenPanel").gameObject.SetActive(true);
                    transform.parent.Find("mainPanel").gameObject.SetActive(true);
                    EventManager.Instance.Send("refreshUserInfo");
                    EventManager.Instance.Send("refreshTaskList");
                    EventManager.Instance.Send("refreshGardenInfo");
                };
            }
            else
            {
                // On failure only an error is logged. The panel stays up with no callback
                // registered, so login can be pressed again.
                Debug.LogError("APIRquest Error");
                return;
            }
        }
        );
    }
    /// <summary>
    /// Enters the game like a login but sets only isFirstLogin. It leaves isLogin unchanged and
    /// sends no refresh events.
    /// </summary>
    private void OnClickPlayBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        ApplicationData.Instance.isFirstLogin = 1;
        gameObject.SetActive(false);
        transform.parent.Find("gardenPanel").gameObject.SetActive(true);
        transform.parent.Find("mainPanel").gameObject.SetActive(true);
    }
}
