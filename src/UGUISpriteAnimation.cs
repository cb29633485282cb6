/*
 * Shows SpriteFrames one by one on the Image. Rewind restarts at frame 0 and shows that frame at
 * once. Each Update with enough gathered time moves one frame on, wrapping when Loop is set, or
 * else holding the last frame and stopping.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame animation of a UI Image: Rewind plays the frames from the first at FPS, Stop stops.
/// </summary>
[RequireComponent(typeof(Image))]
public class UGUISpriteAnimation : MonoBehaviour
{
    public Sprite[] SpriteFrames = new Sprite[0];
    public float FPS = 10;
    public bool Loop = true;

    private int frame;
    private float timer;
    private bool playing;

    public void Rewind()
    {
        frame = 0;
        timer = 0;
        playing = true;
        ShowFrame();
    }

    public void Stop()
    {
        playing = false;
    }

    void Update()
    {
        if (!playing || SpriteFrames.Length == 0)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer < 1f / FPS)
        {
            return;
        }
        // The period is subtracted, not zeroed, so leftover time carries over: at FPS 10, 0.13 s
        // gathered leaves 0.03 s. At most one frame advances per Update.
        timer -= 1f / FPS;
        frame++;
        if (frame >= SpriteFrames.Length)
        {
            if (Loop)
            {
                frame = 0;
            }
            else
            {
                frame = SpriteFrames.Length - 1;
                playing = false;
            }
        }
        ShowFrame();
    }

    private void ShowFrame()
    {
        if (SpriteFrames.Length > 0)
        {
            GetComponent<Image>().sprite = SpriteFrames[frame];
        }
    }
}
