/*
 * Builds a DateTime from the serialized vector, reading x as year, y as month and z as day.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ReleaseDateFix : MonoBehaviour {

	[SerializeField]
	Vector3 date;

	public DateTime GetDate()
	{
		return new DateTime((int)date.x, (int)date.y, (int)date.z);
	}

	void Update () 
	{
	
	}
}
