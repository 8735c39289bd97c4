/*
 * Serializable pair of a game object and the Animation driving it.
 */
using System;
using UnityEngine;

[Serializable]
public class Special
{
	public GameObject gameObject;

	public Animation animation;
}
