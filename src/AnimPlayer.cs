using UnityEngine;

/// <summary>
/// lecteur image par image: chaque enfant est une frame, une seule active à la fois
/// </summary>
public class AnimPlayer : MonoBehaviour
{
    private int currentFrame = 0;
    // engine frames the current frame has been shown
    private int frameCount = 0;
    private bool playing = true;

    void Start()
    {
        showFrame(currentFrame);
    }

    /// <summary>
    /// repart de la première frame et joue
    /// </summary>
    public void GotoAndPlay()
    {
        playing = true;
        showFrame(0);
    }

    void Update()
    {
        if (!playing || transform.childCount == 0) return;

        frameCount++;
        if (frameCount >= frameRepeat(currentFrame))
        {
            // after the last frame, loops to the first
            showFrame((currentFrame + 1) % transform.childCount);
        }
    }

    // holds a frame for its AnimFrame.frameRepeat engine frames (1 without component)
    float frameRepeat(int i)
    {
        AnimFrame f = transform.GetChild(i).GetComponent<AnimFrame>();
        if (f == null) return 1;
        return f.frameRepeat;
    }

    void showFrame(int index)
    {
        currentFrame = index;
        frameCount = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }
}
