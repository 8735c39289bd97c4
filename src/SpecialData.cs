/*
 * Rebuilds the Attacks and Hits arrays from this object's direct children. Names containing
 * "Attack" go to Attacks and all others to Hits, and each list is sorted by the last character of
 * the name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialData : MonoBehaviour
{
	public Special[] Attacks;

	public Special[] Hits;

	private int OnCompareTransform(Transform t1, Transform t2)
	{
		// Only the last character is parsed as a digit: Hit3 gives 3, and a name that does not end
		// in a digit makes int.Parse throw.
		int firstNumber = int.Parse(t1.name[t1.name.Length - 1].ToString());
		int secondNumber = int.Parse(t2.name[t2.name.Length - 1].ToString());
		return firstNumber.CompareTo(secondNumber);
	}

	private Special CreateSpecial(Transform tr)
	{
		Special special = new Special();
		special.gameObject = tr.gameObject;
		Animation animation = tr.GetComponent<Animation>();
		if (animation == null)
		{
			// Falls back to an Animation on a descendant; animation stays null if none is found.
			animation = tr.GetComponentInChildren<Animation>();
		}
		special.animation = animation;
		return special;
	}

	public void Reset()
	{
		List<Transform> attackTransforms = new List<Transform>();
		List<Transform> hitTransforms = new List<Transform>();
		foreach (Transform item in base.transform)
		{
			if (item.name.Contains("Attack"))
			{
				attackTransforms.Add(item);
			}
			else
			{
				hitTransforms.Add(item);
			}
		}
		attackTransforms.Sort(OnCompareTransform);
		hitTransforms.Sort(OnCompareTransform);
		Attacks = new Special[attackTransforms.Count];
		for (int i = 0; i < attackTransforms.Count; i++)
		{
			Attacks[i] = CreateSpecial(attackTransforms[i]);
		}
		Hits = new Special[hitTransforms.Count];
		for (int j = 0; j < hitTransforms.Count; j++)
		{
			Hits[j] = CreateSpecial(hitTransforms[j]);
		}
	}
}
