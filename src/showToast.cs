/*
 * Shows a short toast and ignores new calls while the background image's alpha is not zero, that
 * is, while a toast is still showing. It sets the text, moves up to y 150 over 0.8 seconds and
 * then snaps back to 85. The image and text turn fully opaque at once, then fade out over 0.2
 * seconds after a 0.6 second delay, so everything ends near the 0.8 second mark.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class showToast : MonoBehaviour
{
    public void showDialog(string str)
    {
        if (transform.GetComponent<Image>().color.a != 0)
        {
            return;
        }
        transform.GetChild(0).GetComponent<Text>().text = str;
        transform.DOLocalMoveY(150, 0.8f).onComplete = () =>
        {
            transform.DOLocalMoveY(85, 0);
        };
        DG.Tweening.ShortcutExtensions46.DOFade(transform.GetComponent<Image>(), 1, 0).onComplete = () =>
        {
            DG.Tweening.ShortcutExtensions46.DOFade(transform.GetComponent<Image>(), 0,0.2f).SetDelay(0.6f);
        };
        DG.Tweening.ShortcutExtensions46.DOFade(transform.GetChild(0).GetComponent<Text>(), 1, 0).onComplete = () =>
        {

            DG.Tweening.ShortcutExtensions46.DOFade(transform.GetChild(0).GetComponent<Text>(), 0, 0.2f).SetDelay(0.6f);
        };

    }
}
