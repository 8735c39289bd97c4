/*
 * Serializable data for one sprite animation clip: its name, frame names, loop index, length and
 * frame rate.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteAnimationClip {

    public String clipName;
    public String[] frames;
	public int loopIndex;
    public float length;
    public float fps;
	
}
