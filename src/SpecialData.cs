using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialData : MonoBehaviour
{
	public Special[] Attacks;

	public Special[] Hits;

	private int OnCompareTransform(Transform t1, Transform t2)
	{
		int num = int.Parse(t1.name[t1.name.Length - 1].ToString());
		int value = int.Parse(t2.name[t2.name.Length - 1].ToString());
		return num.CompareTo(value);
	}

	private Special CreateSpecial(Transform tr)
	{
		Special special = new Special();
		special.gameObject = tr.gameObject;
		Animation animation = tr.GetComponent<Animation>();
		if (animation == null)
		{
			animation = tr.GetComponentInChildren<Animation>();
		}
		special.animation = animation;
		return special;
	}

	public void Reset()
	{
		List<Transform> list = new List<Transform>();
		List<Transform> list2 = new List<Transform>();
		foreach (Transform item in base.transform)
		{
			if (item.name.Contains("Attack"))
			{
				list.Add(item);
			}
			else
			{
				list2.Add(item);
			}
		}
		list.Sort(OnCompareTransform);
		list2.Sort(OnCompareTransform);
		Attacks = new Special[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			Attacks[i] = CreateSpecial(list[i]);
		}
		Hits = new Special[list2.Count];
		for (int j = 0; j < list2.Count; j++)
		{
			Hits[j] = CreateSpecial(list2[j]);
		}
	}
}
