/*
 * Confirms logout. Confirming clears both login flags, hides minePanel, gardenPanel and mainPanel,
 * shows loginPanel and closes this panel. Cancelling only closes this panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class logoutPanel : MonoBehaviour
{
    private Button sureBtn;
    private Button cancelBtn;
    void Start()
    {
        sureBtn = transform.Find("bg/sure").GetComponent<Button>();
        cancelBtn = transform.Find("bg/cancel").GetComponent<Button>();
        sureBtn.onClick.AddListener(OnClickSureBtn);
        cancelBtn.onClick.AddListener(OnClickCancelBtn);
    }
    private void OnClickSureBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        ApplicationData.Instance.isLogin = 0;
        ApplicationData.Instance.isFirstLogin = 0;
        // All four panels are found by name among this panel's siblings, so each must exist under
        // the same parent or Find returns null and this throws.
        transform.parent.Find("minePanel").gameObject.SetActive(false);
        transform.parent.Find("gardenPanel").gameObject.SetActive(false);
        transform.parent.Find("mainPanel").gameObject.SetActive(false);
        transform.parent.Find("loginPanel").gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
    private void OnClickCancelBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
    }
}
