/*
 * One point of a drawn line, with its width and distance.
 */
using UnityEngine;
public class CustomLineVertex
{
	public Vector3 position = Vector3.zero;
	public float width = 1f;
	public float dist;
}
