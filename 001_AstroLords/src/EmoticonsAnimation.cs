/*
 * Animates emoticons in a label by replacing each {frameN} placeholder with the next frame number
 * every AnimationDelay seconds, cycling through _framesCount frames.
 */
using UnityEngine;

public class EmoticonsAnimation : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;
    public float AnimationDelay = 1f;
    private float _nextUpdateTime;
    private int _currFrame = 0;
    private int _framesCount = 2;

    void Update()
    {
        if (Time.time > _nextUpdateTime)
        {
            // With two frames the sequence is 0, 1, 0 and so on, so every {frame0} becomes
            // {frame1} and then changes back.
            int newFrame = _currFrame + 1 >= _framesCount ? 0 : _currFrame + 1;
            _label.text = _label.text.Replace(string.Format("{{frame{0}}}", _currFrame), string.Format("{{frame{0}}}", newFrame));
            _currFrame = newFrame;
            _nextUpdateTime = Time.time + AnimationDelay;
        }
    }
}
