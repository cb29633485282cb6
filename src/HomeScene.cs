/*
 * Startup scene that caps the frame rate, keeps the screen awake and notifies native code, then
 * fills a bar over two seconds and loads the main scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class HomeScene : MonoBehaviour
{
    private Image sliderfill;


    void Awake()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        NativeHelper.UnityStart();
    }

    void Start()
    {
        sliderfill = transform.Find("sliderfill").GetComponent<Image>();

        sliderfill.DOFillAmount(1, 2f).OnComplete(() => { SceneManager.LoadScene("main"); });
    }
}
