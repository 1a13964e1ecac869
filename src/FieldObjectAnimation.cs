/*
 * The animation of a field object: named clips, each running for its length at its speed, one at
 * a time, with a queue. Nothing is drawn; each clip played is logged.
 */
using System.Collections.Generic;
using UnityEngine;

public class FieldObjectAnimation : MonoBehaviour
{
    public List<AnimationClip> Clips = new List<AnimationClip>();

    readonly Dictionary<string, float> mSpeeds = new Dictionary<string, float>();
    readonly Queue<string> mQueued = new Queue<string>();
    string mPlaying;
    float mStart;

    public bool ContainsClip(string clipName)
    {
        return GetClip(clipName) != null;
    }

    AnimationClip GetClip(string clipName)
    {
        return Clips.Find(x => x && x.name == clipName);
    }

    public float GetAnimationLength(string clipName)
    {
        AnimationClip clip = GetClip(clipName);
        return clip ? clip.length : 0f;
    }

    public void ChangeAnimationSpeed(string clipName, float speed)
    {
        mSpeeds[clipName] = speed;
    }

    public void Play(string clipName)
    {
        mQueued.Clear();
        Start(clipName, Time.time);
    }

    /// <summary>
    /// Plays the clip; nothing is blended, so it starts at once.
    /// </summary>
    public void PlayCrossFade(string clipName, float fadeLength)
    {
        Play(clipName);
    }

    /// <summary>
    /// Plays the clip once the one playing has ended.
    /// </summary>
    public void PlayQueued(string clipName)
    {
        if (IsPlaying())
            mQueued.Enqueue(clipName);
        else
            Play(clipName);
    }

    public bool IsPlaying()
    {
        while (mPlaying != null && Time.time >= End() && mQueued.Count > 0)
            Start(mQueued.Dequeue(), End());
        return mPlaying != null && Time.time < End();
    }

    public bool IsPlaying(string clipName)
    {
        return IsPlaying() && mPlaying == clipName;
    }

    void Start(string clipName, float start)
    {
        if (!ContainsClip(clipName))
            return;
        mPlaying = clipName;
        mStart = start;
        DebugHelper.LogFormat(DebugName.ChipStates, "{0} plays {1}", gameObject.name, clipName);
    }

    float End()
    {
        float speed;
        if (!mSpeeds.TryGetValue(mPlaying, out speed) || speed <= 0)
            speed = 1f;
        return mStart + GetAnimationLength(mPlaying) / speed;
    }

    /// <summary>
    /// Takes the clip of that name away.
    /// </summary>
    public void DeleteAnimByKey(string clipName)
    {
        Clips.RemoveAll(x => x.name == clipName);
    }
}
