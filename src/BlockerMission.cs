/*
 * Tracks a blocker mission as block number to {target, collected}, with keys fixing which UI slot
 * shows each. Init must run first to cache each slot's Icon, Icon/State and Text children.
 * InitForBlockers or LoadBlockerMission then fills the mission and lays out the slots.
 * CollectBlocker counts and refreshes the text, IsMissionComplete checks every goal, and
 * BlockerMissionToString writes the same text LoadBlockerMission reads. Init clears keys, so the
 * string is empty until a mission is set.
 */
using PriveLio.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class BlockerMission : MonoBehaviour
{
	public GameObject[] objBlockers;
	private tk2dSprite[] icons;
	private tk2dSprite[] states;
	private tk2dTextMesh[] texts;
	/// <summary>
	/// Per block number: [0] the target, [1] the count collected so far.
	/// </summary>
	public Dictionary<int, int[]> blockers;
	/// <summary>
	/// Index i here is UI slot i in objBlockers, icons, states and texts.
	/// </summary>
	private int[] keys;
	public void Init()
	{
		this.keys = null;
		if (this.icons == null)
		{
			int count = this.objBlockers.Length;
			this.icons = new tk2dSprite[count];
			this.states = new tk2dSprite[count];
			this.texts = new tk2dTextMesh[count];
			for (int i = 0; i < count; i++)
			{
				this.icons[i] = this.objBlockers[i].transform.Find("Icon").GetComponent<tk2dSprite>();
				this.states[i] = this.objBlockers[i].transform.Find("Icon/State").GetComponent<tk2dSprite>();
				this.texts[i] = this.objBlockers[i].transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
		}
	}
	public void InitForBlockers(Dictionary<int, int> _blockers)
	{
		Debugger.Assert(_blockers != null, "BlockerMission.InitForBlockers : blockers is null");
		this.blockers = new Dictionary<int, int[]>();
		this.keys = _blockers.Keys.ToArray<int>();
		for (int i = 0; i < this.keys.Length; i++)
		{
			this.blockers.Add(this.keys[i], new int[]
			{
				_blockers[this.keys[i]],
				0	
			});
		}
		this.ResetGoalUI();
		this.ReArrangeGoalUI();
	}
	public void LoadBlockerMission(string blockerMissions)
	{
		// Goals are "num,target,collected" joined by '/': "50,10,3/-2,5,0" gives 50 with {10,3}
		// and -2 with {5,0}. A repeated number throws from Add, and a non-numeric field throws
		// from Convert.
		string[] goals = blockerMissions.Split(new char[]
		{
			'/'
		});
		this.blockers = new Dictionary<int, int[]>();
		for (int i = 0; i < goals.Length; i++)
		{
			string[] fields = goals[i].Split(new char[]
			{
				','
			});
			this.blockers.Add(Convert.ToInt32(fields[0]), new int[]
			{
				Convert.ToInt32(fields[1]),
				Convert.ToInt32(fields[2])
			});
		}
		this.keys = this.blockers.Keys.ToArray<int>();
		this.ResetGoalUI();
		this.ReArrangeGoalUI();
	}
	public string BlockerMissionToString()
	{
		if (this.keys == null)
		{
			return string.Empty;
		}
		string text = string.Empty;
		for (int i = 0; i < this.keys.Length; i++)
		{
			// Only the first goal has no leading '/', so the output parses back through
			// LoadBlockerMission.
			if (i == 0)
			{
				text = string.Concat(new object[]
				{
					text,
					this.keys[i],
					",",
					this.blockers[this.keys[i]][0],
					",",
					this.blockers[this.keys[i]][1]
				});
			}
			else
			{
				text = string.Concat(new object[]
				{
					text,
					"/",
					this.keys[i],
					",",
					this.blockers[this.keys[i]][0],
					",",
					this.blockers[this.keys[i]][1]
				});
			}
		}
		return text;
	}
	public void Set(tk2dTextMesh text, int collectedCount, int targetCount)
	{
		Debugger.Assert(text != null, "BlockerMission.Set : text is null");
		// Only the shown value is capped, so 12 collected of 10 reads "10/10" while the stored
		// count keeps growing.
		collectedCount = Mathf.Min(collectedCount, targetCount);
		text.text = string.Format("{0}/{1}", collectedCount, targetCount);
		text.Commit();
	}
	public GameObject GetBlockerIcon(int blockNum)
	{
		blockNum = this.ChangeBlockNum(blockNum);
		int index = Array.IndexOf<int>(this.keys, blockNum);
		if (index > -1)
		{
			return this.icons[index].gameObject;
		}
		return null;
	}
	private int ChangeBlockNum(int blockNum)
	{
		// Numbers 50 through 54 all count toward a goal keyed 50.
		if (50 <= blockNum && blockNum <= 54)
		{
			blockNum = 50;
		}
		return blockNum;
	}
	public void CollectBlocker(int blockNum)
	{
		blockNum = this.ChangeBlockNum(blockNum);
		int index = Array.IndexOf<int>(this.keys, blockNum);
		// A block number that isn't a goal is ignored.
		if (index > -1)
		{
			this.blockers[blockNum][1]++;
			this.Set(this.texts[index], this.blockers[blockNum][1], this.blockers[blockNum][0]);
		}
	}
	public bool IsMissionComplete()
	{
		Debugger.Assert(this.keys != null, "BlockerMission.IsMissionComplete.keys is null");
		for (int i = 0; i < this.keys.Length; i++)
		{
			// The mission is complete when each collected count reaches its target; with no goals
			// it is true.
			if (this.blockers[this.keys[i]][1] < this.blockers[this.keys[i]][0])
			{
				return false;
			}
		}
		return true;
	}
	public bool IsMissionBlocker(int blockNum)
	{
		blockNum = this.ChangeBlockNum(blockNum);
		return this.blockers.ContainsKey(blockNum);
	}
	/// <summary>
	/// Sums the targets, not the collected counts.
	/// </summary>
	public int TotalBlockerCount()
	{
		int total = 0;
		for (int i = 0; i < this.keys.Length; i++)
		{
			total += this.blockers[this.keys[i]][0];
		}
		return total;
	}
	private void ResetGoalUI()
	{
		for (int i = 0; i < this.objBlockers.Length; i++)
		{
			this.objBlockers[i].SetActive(false);
		}
	}
	private void ReArrangeGoalUI()
	{
		// Centres the row with slots 3.34 apart: 3 goals sit at -3.34, 0 and 3.34. The number of
		// goals must not exceed objBlockers, and ResetGoalUI keeps any spare slots hidden.
		float left = -1.67f * this.blockers.Count + 1.67f;
		Vector3 localPosition = new Vector3(left, 0f, 0f);
		for (int i = 0; i < this.keys.Length; i++)
		{
			this.objBlockers[i].SetActive(true);
			this.objBlockers[i].transform.localPosition = localPosition;
			localPosition.x += 3.34f;
			string[] sprite;
			// Positive numbers take BlockControl sprites; zero or negative ones take
			// LayeredBlockControl's. A non-empty second name shows the State overlay.
			if (this.keys[i] > 0)
			{
				sprite = BlockControl.GetSprite(this.keys[i]);
			}
			else
			{
				sprite = LayeredBlockControl.GetSprite(this.keys[i]);
			}
			Debugger.Assert(sprite[0] != string.Empty, "BlockerMission.ReArrangeGoalUI- " + this.keys[i]);
			this.icons[i].spriteName = sprite[0];
			if (sprite[1] != string.Empty)
			{
				this.states[i].gameObject.SetActive(true);
				this.states[i].spriteName = sprite[1];
			}
			else
			{
				this.states[i].gameObject.SetActive(false);
			}
			this.Set(this.texts[i], this.blockers[this.keys[i]][1], this.blockers[this.keys[i]][0]);
		}
	}
}
