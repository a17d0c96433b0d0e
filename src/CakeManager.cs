/*
 * Holds four settings; Reset restores the initial values: totalLife 8, maxCountAtOnce 2, both
 * flags false.
 */
using UnityEngine;
public class CakeManager : MonoBehaviour
{
	public bool isUFOchecked;
	public bool isCountOver;
	public int totalLife = 8;
	public int maxCountAtOnce = 2;
	public void Reset()
	{
		this.totalLife = 8;
		this.maxCountAtOnce = 2;
		this.isUFOchecked = false;
		this.isCountOver = false;
	}
}
