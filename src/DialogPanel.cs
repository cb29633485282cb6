/*
 * Shows a brief floating message: image and text snap to full opacity, then fade out over one
 * second after a one-second delay while the panel rises 50 units over two seconds and snaps back.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class DialogPanel : MonoSingleton<DialogPanel>
{

    public void showDialog(string str)
    {
        // A nonzero alpha means a message is still fading, so the new one is dropped, not queued.
        if (GetComponent<Image>().color.a != 0)
        {
            return;
        }
        transform.SetAsLastSibling();
        transform.GetChild(0).GetComponent<Text>().text = str;
        transform.DOLocalMoveY(50, 2).onComplete = () => {
            transform.DOLocalMoveY(0, 0);
        };
        GetComponent<Image>().DOFade(1, 0).onComplete = () => {
            GetComponent<Image>().DOFade(0, 1).SetDelay(1);
        };
        transform.GetChild(0).GetComponent<Text>().DOFade(1, 0).onComplete = () => {
            transform.GetChild(0).GetComponent<Text>().DOFade(0, 1).SetDelay(1);
        };
    }
}
