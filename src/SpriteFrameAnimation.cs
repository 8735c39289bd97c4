/*
 * Copies an animated float into a Sprite's frame. While the Animation component plays, LateUpdate
 * truncates frameIndex to an int and passes it to ChangeFrame2. SetAnimationClip looks up a clip
 * by name and logs a warning when none matches and DebuggerLog.GlobalLog is set.
 */
using System;
using UnityEngine;

public class SpriteFrameAnimation : MonoBehaviour {

    public SpriteAnimationClip[] clips;
    public float frameIndex = 0.0f;
    private Sprite sprite;
    private Animation anim;

    void Awake()
    {
        this.sprite = GetComponent<Sprite>();
        this.anim = GetComponent<Animation>();
	}
	
	void LateUpdate () {
        

        if (this.anim.isPlaying)
        {
            this.sprite.ChangeFrame2((int)this.frameIndex, Vector3.zero, false);
        }

	}

    void SetAnimationClip(String clipName)
    {
        for (int i = 0; i < this.clips.Length; i++)
        {
            if (this.clips[i].clipName == clipName)
            {
                return;
            }
        }
        if (DebuggerLog.GlobalLog == true)
        {
            Debug.LogWarning(String.Format("Sprite Animation Clip \"{0}\" not found", clipName));
        }
    }

}
