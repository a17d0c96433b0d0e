/*
 * Turns episode package data and the player's per-episode record into stage settings: move counts,
 * blocker counts, goal blockers, board layouts, bomb fuse lives, generator touch counts and target
 * scores. SetMapInfo draws a move-count index and a difficulty index through GetMapTableIndex,
 * whose per-episode weighted bands go through GetValidBlocker and GetValueByRate. GetMapTableInfo
 * then maps those indices to a move count and a blocker count, and SetMapInfo picks a map number
 * from the lists cached by InitMap and saves all three into the record. GetBlocksInfo, GetBlocks,
 * GetLayeredBlocks and GetBlockerLifes later read those same record fields back, so SetMapInfo
 * must run before them for the board to match the chosen difficulty. All state is static and
 * shared by every caller: the cache of visible packages, lazily built per-episode map
 * dictionaries, and per-episode generator queues that are built once and walked cyclically.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Data;

using PriveLio.Diagnostics;

public static class EpisodeHelper
{
	/// <summary>
	/// The blocker codes of BlockControl.GetBlockType/GetBlockBlocker that the episode goals and
	/// boards name: layered blocks are negated (bubble 1, cage 2), moons are 55 (half) and 56 (full),
	/// the hard jellies are the shining cubes 45-49.
	/// </summary>
	enum BLOCK_CODE
	{
		BLOCK_BLOCKER_BUBBLE = -1,
		BLOCK_BLOCKER_CAGE = -2,
		BLOCK_BLOCKER_JELLY = 33,
		BLOCK_BLOCKER_STAR = 35,
		BLOCK_BLOCKER_HARDJELLY_BLUE = 45,
		BLOCK_BLOCKER_HARDJELLY_RED = 46,
		BLOCK_BLOCKER_HARDJELLY_PURPLE = 47,
		BLOCK_BLOCKER_HARDJELLY_YELLOW = 48,
		BLOCK_BLOCKER_HARDJELLY_GREEN = 49,
		BLOCK_BLOCKER_SHINIGSTAR = 50,
		BLOCK_BLOCKER_REGENERATOR_HALFMOON = 55,
		BLOCK_BLOCKER_REGENERATOR_FULLMOON = 56,
	}

	/// <summary>
	/// Keyed by the number of blocks in a bonus match, 4 to 8, which is exactly the range
	/// GetBlockCount produces. GetScoreBonus and GetCoinBonus index these tables directly, so any
	/// other count throws KeyNotFoundException. For example, a count of 6 yields 300 score and 3
	/// coins.
	/// </summary>
	static Dictionary<int, int> bonusScoreTable = new Dictionary<int, int >{{4,200},{5,250},{6,300},{7,400},{8,500}};
	static Dictionary<int, int> bonusCoinTable = new Dictionary<int, int >{{4,1},{5,2},{6,3},{7,4},{8,5}};

	/// <summary>
	/// Cache of the non-hidden packages, filled once by GetValidEpisodePackage. Every public lookup
	/// fills it first when it is empty, so callers need not call anything beforehand. Nothing in
	/// this class clears it, so a package's hidden flag is read only at the first fill.
	/// </summary>
	static List<EpisodePackage> episodePackages = new List<EpisodePackage> ();
	static bool isEditor = false;
	static int itemLevelForEditor = 0;
	/// <summary>
	/// Holds the record.upgradeLevel of the package last passed to GetGeneratorTouchCount.
	/// GetGeneratorRule reads this shared value rather than the package's own record, so it
	/// reflects whichever episode asked most recently.
	/// </summary>
	static int upgradeLevel = 0;
	/// <summary>
	/// Episode number whose generator queue was discarded when the upgrade level last changed.
	/// </summary>
	static int upgradeLevelEpisodeNum = 0;

	// 에피소드 별 난이도별 맵 테이블
	static Dictionary<int, Dictionary<int, List<MapData>>> blocksMapDatas = new Dictionary<int, Dictionary<int, List<MapData>>> ();
	/// <summary>
	/// Same shape as blocksMapDatas: episode number, then a difficulty key, then the maps for that
	/// key. Every lookup passes the blocker count from GetMapTableInfo as the inner key, so a map
	/// set's difficulty field must equal a blocker count that the move/blocker tables can produce,
	/// or the lookup throws.
	/// </summary>
	static Dictionary<int, Dictionary<int, List<MapData>>> layerMapDatas = new Dictionary<int, Dictionary<int, List<MapData>>> ();
	/// <summary>
	/// Per-episode bomb fuse-life maps, keyed the same way and filled by InitMap with any type
	/// other than "blocker" or "layer".
	/// </summary>
	static Dictionary<int, Dictionary<int, List<MapData>>> blockerLifeMapDatas = new Dictionary<int, Dictionary<int, List<MapData>>> ();
	
	/// <summary>
	/// Per episode number, a 100-slot array of generator touch counts built by
	/// GetGeneratorTouchCount from a GetGeneratorRule pair list.
	/// </summary>
	static Dictionary<int, int[]> generatorQueues = new Dictionary<int, int[]> ();
	/// <summary>
	/// Read position in the matching queue. It starts at -1 because the caller increments before
	/// reading, so the first read is slot 0.
	/// </summary>
	static Dictionary<int, int> generatorQueueIdxs = new Dictionary<int, int> ();

	/// <summary>
	/// Key is a move count, and each array holds blocker counts indexed by difficulty index. For
	/// example, move index 2 and difficulty 3 give key 25 and 15 blockers. At difficulty 0,
	/// GetMapTableInfo takes 3 moves off, so index 0 and difficulty 0 give 12 moves and 5 blockers.
	/// </summary>
	static Dictionary<int, int[]> commonTable = new Dictionary<int, int [] > {
		{15, new int[]{5,6,8,9,11,12,14,15,17,18,20,21,24}},
		{20, new int[]{6,8,10,12,14,16,18,20,21,24,26,28,30}},
		{25, new int[]{8,10,13,15,18,20,24,25,28,30,33,35,38}},
		{30, new int[]{9,12,15,18,21,24,26,30,33,36,39,42,45}},
		{35, new int[]{11,14,18,21,25,28,32,35,39,42,45,48,50}},
		{40, new int[]{12,16,20,24,28,32,36,40,44,48,50,55,60}}
	};
	/// <summary>
	/// Turns a move-count index into a key of commonTable. It must list the same keys in the same
	/// order, because GetValidBlocker draws move indices 0 to 5 against these six entries.
	/// </summary>
	static int[] commonTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	/// <summary>
	/// Sixteen difficulty columns, so it can take the difficulty indices up to 15 drawn by the
	/// stage-30 band of GetStarDustTable and GetBubbleTable. starDustTable reuses this same
	/// instance.
	/// </summary>
	static Dictionary<int, int[]> bubbleTable = new Dictionary<int, int []> {
		{15, new int[]{4,5,6,8,9,11,12,14,15,17,18,20,21,24,25,26}},
		{20, new int[]{5,6,8,10,12,14,16,18,20,21,24,26,28,30,32,34}},
		{25, new int[]{6,8,10,13,15,18,20,24,25,28,30,33,35,38,40,42}},
		{30, new int[]{8,9,12,15,18,21,24,26,30,33,36,39,42,45,48,50}},
		{35, new int[]{9,11,14,18,21,25,28,32,35,39,42,45,48,50,55,60}},
		{40, new int[]{10,12,16,20,24,28,32,36,40,44,48,50,55,60,60,60}}
	};
	static int[] bubbleTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	/// <summary>
	/// Nine columns, matching GetIceCreamTable's highest difficulty index of 8.
	/// </summary>
	static Dictionary<int, int[]> iceCreamTable = new Dictionary<int, int [] > {
		{15, new int[]{8,10,15,15,18,21,21,24,26}},
		{20, new int[]{10,14,20,20,24,28,30,30,34}},
		{25, new int[]{13,18,26,26,30,35,38,40,42}},
		{30, new int[]{15,21,30,30,36,42,45,48,50}},
		{35, new int[]{18,25,35,35,42,50,55,55,60}},
		{40, new int[]{20,28,40,40,48,55,55,60,60}}
	};
	static int[] iceCreamTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	/// <summary>
	/// Eight columns for difficulty indices 0 to 7. Unknown episode names also fall back to this
	/// table in GetMapTableIndex and GetMapTableInfo.
	/// </summary>
	static Dictionary<int, int[]> jollyFishTable = new Dictionary<int, int [] > {
		{15, new int[]{3,3,5,6,8,9,11,12}},
		{20, new int[]{4,5,6,8,10,12,14,16}},
		{25, new int[]{5,5,8,10,13,15,18,20}},
		{30, new int[]{5,6,9,12,15,18,21,24}},
		{35, new int[]{5,8,11,14,18,21,25,28}},
		{40, new int[]{8,10,12,16,20,24,28,32}}
	};
	static int[] jollyFishTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	/// <summary>
	/// Assigns a reference, not a copy. Color stardust, shining cube and variety popstar all read
	/// the same commonTable instance, so editing one row changes all three episodes.
	/// </summary>
	static Dictionary<int, int[]> colorStarDustTable = commonTable;
	static int[] colorStarDustTableKeys = commonTableKeys;

	static Dictionary<int, int[]> starDustTable = bubbleTable;
	static int[] starDustTableKeys = bubbleTableKeys;

	/// <summary>
	/// Eight columns, matching the top difficulty index 7 drawn by GetMoveBombTable.
	/// </summary>
	static Dictionary<int, int[]> moveBombTable = new Dictionary<int, int []> {
		{15, new int[]{5,6,8,8,10,11,13,14}},
		{20, new int[]{6,6,8,10,12,14,16,18}},
		{25, new int[]{6,6,10,12,15,17,20,21}},
		{30, new int[]{6,8,11,14,17,20,24,25}},
		{35, new int[]{6,10,13,16,20,24,28,30}},
		{40, new int[]{10,12,14,18,21,25,30,33}}
	};
	static int[] moveBombTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	/// <summary>
	/// Twelve columns, matching the highest index of 11 drawn by the stage-30 band of GetCageTable.
	/// </summary>
	static Dictionary<int, int[]> cageTable = new Dictionary<int, int [] > {
		{15, new int[]{4,5,6,8,9,11,12,14,15,17,18,20}},
		{20, new int[]{5,6,8,10,12,14,16,18,20,21,24,26}},
		{25, new int[]{6,8,10,13,15,18,20,24,25,28,30,33}},
		{30, new int[]{8,9,12,15,18,21,24,26,30,33,36,39}},
		{35, new int[]{9,11,14,18,21,25,28,32,35,39,42,45}},
		{40, new int[]{10,12,16,20,24,28,32,36,40,44,48,50}}
	};
	static int[] cageTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	/// <summary>
	/// Thirteen shared columns from commonTable, covering the difficulty index 12 drawn by
	/// GetShiningcubeTable at stage 30 and above.
	/// </summary>
	static Dictionary<int, int[]> shiningcubeTable = commonTable;
	static int[] shiningcubeTableKeys = commonTableKeys;

	/// <summary>
	/// Keys are move counts from 30 to 55, higher than the other tables. The twelve columns match
	/// the top difficulty index 11 drawn by GetFullmoonTable.
	/// </summary>
	static Dictionary<int, int[]> fullmoonTable = new Dictionary<int, int [] > {
		{30, new int[]{2,3,4,5,6,6,8,9,9,10,11,12}},
		{35, new int[]{3,4,5,6,8,9,10,11,12,13,15,16}},
		{40, new int[]{4,5,6,8,9,11,12,15,15,17,18,20}},
		{45, new int[]{5,6,8,9,11,13,15,16,18,20,21,24}},
		{50, new int[]{6,8,9,11,13,15,17,18,21,24,26,26}},
		{55, new int[]{6,8,10,12,15,17,20,21,24,26,28,30}}
	};
	/// <summary>
	/// Same keys and shape as fullmoonTable. GetGoalBlocker reads it with the record's two indices
	/// to set the half-moon goal. For example, move index 1 and difficulty 4 give key 35 and 5 half
	/// moons.
	/// </summary>
	static Dictionary<int, int[]> fullmoonCountTable = new Dictionary<int, int [] > {
		{30, new int[]{3,3,3,4,4,4,5,5,5,6,6,6}},
		{35, new int[]{4,4,4,5,5,5,6,6,6,7,7,7}},
		{40, new int[]{4,4,4,5,5,5,6,6,6,7,7,7}},
		{45, new int[]{5,5,5,6,6,6,7,7,7,8,8,8}},
		{50, new int[]{5,5,5,6,6,6,7,7,7,8,8,8}},
		{55, new int[]{6,6,6,7,7,7,8,8,8,9,9,9}}
	};
	static int[] fullmoonTableKeys = new int[]{30, 35, 40, 45, 50, 55};

	/// <summary>
	/// Nine columns, matching the top difficulty index 8 drawn by GetAuroraBombTable for stage 16
	/// and above.
	/// </summary>
	static Dictionary<int, int[]> auroraBombTable = new Dictionary<int, int [] > {
		{15, new int[]{5,6,8,9,11,12,14,15,17}},
		{20, new int[]{6,8,10,12,14,16,18,20,24}},
		{25, new int[]{8,10,13,15,18,20,24,25,28}},
		{30, new int[]{9,12,15,18,21,24,28,30,33}},
		{35, new int[]{11,14,18,21,25,28,32,35,39}},
		{40, new int[]{12,16,20,24,28,32,36,40,44}}
	};
	static int[] auroraBombTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	/// <summary>
	/// Twelve columns for difficulty indices 0 to 11. Lower stages use GetCommonTable, whose
	/// indices never exceed 8.
	/// </summary>
	static Dictionary<int, int[]> frozenStarTable = new Dictionary<int, int [] > {
		{15, new int[]{2,3,4,5,6,6,8,9,9,10,11,12}},
		{20, new int[]{3,4,5,6,8,9,10,11,12,13,15,16}},
		{25, new int[]{4,5,6,8,9,11,12,15,15,17,18,20}},
		{30, new int[]{5,6,8,9,11,13,15,16,18,20,21,24}},
		{35, new int[]{6,8,9,11,13,15,17,18,21,24,26,26}},
		{40, new int[]{6,8,10,12,15,17,20,21,24,26,28,30}}
	};
	static int[] frozenStarTableKeys = new int[]{15, 20, 25, 30, 35, 40};

	static Dictionary<int, int[]> varietyPopstarTable = commonTable;
	static int[] varietyPopstarTableKeys = commonTableKeys;

	/// <summary>
	/// Linear search by name over visible packages only, so a hidden package is not found and the
	/// method returns null. The cache is filled first when it is empty.
	/// </summary>
	public static EpisodePackage GetEpisodePackage (string episodeName)
	{
		if (episodePackages.Count == 0) {
			GetValidEpisodePackage ();
		}

		for (int i = 0, cnt = episodePackages.Count; i < cnt; i++) {
			if (episodePackages [i].name == episodeName) {
				return episodePackages [i];
			}
		}

		return null;
	}

	/// <summary>
	/// Same search keyed on the package's num field. It returns null when no visible package has
	/// that number.
	/// </summary>
	public static EpisodePackage GetEpisodePackageByNum (int episodeNum)
	{
		if (episodePackages.Count == 0) {
			GetValidEpisodePackage ();
		}

		for (int i = 0, cnt = episodePackages.Count; i < cnt; i++) {
			if (episodePackages [i].num == episodeNum) {
				return episodePackages [i];
			}
		}

		return null;
	}
    
	/// <summary>
	/// Only episode 2 gets generated conditions. Every other episode receives an empty list, not
	/// null, so callers can iterate without a null check.
	/// </summary>
	public static List<ClearCondition> GetClearCondition (int episodeNum, BoardControl boardControl)
	{
		List<ClearCondition> result = new List<ClearCondition> ();

		if (episodeNum == 2) {
			result = BonusMatchClearConditions (boardControl);
		}

		return result;
	}

	public static int GetScoreBonus (int blockCount)
	{
		return bonusScoreTable [blockCount];
	}

	public static int GetCoinBonus (int blockCount)
	{
		return bonusCoinTable [blockCount];
	}

	/// <summary>
	/// Hidden packages are skipped, and the shared cached list itself is returned, so a caller that
	/// adds or removes items changes the cache for everyone. If every package is hidden, the list
	/// stays empty and the data is rescanned on each call.
	/// </summary>
	public static List<EpisodePackage> GetValidEpisodePackage ()
	{
		if (episodePackages.Count == 0) {
			EpisodePackage[] datas = DataContainer<Root>.Data.episodePackage;

			for (int i = 0, cnt = datas.Length; i < cnt; i++) {
				if (datas [i].isHidden) {
					continue;
				} else {
					episodePackages.Add (datas [i]);
				}

			}
		}

		return episodePackages;
	}

	/// <summary>
	/// Returns a flat list of pairs: a touch count, then the number of queue slots that get it.
	/// Name matches are tested first, then the clear-game flags, then itemLevel, then the shared
	/// upgradeLevel. The named-episode and flag rules fill exactly 100 slots. The fixed
	/// upgrade-level rules fill 67 slots, and the rest stay 0 in the queue.
	/// </summary>
	public static int[] GetGeneratorRule (EpisodePackage episodePackage) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetGeneratorRule : episodePackage is null");

		string episodeName = episodePackage.name;
		int[] result;

		if (episodeName == "3poppingstar") {
			result = new int[] { 6, 5, 10, 10, 12, 10, 16, 15, 18, 15, 22, 20, 26, 15, 28, 10 };

		} else if(episodeName == "bigbang" || episodeName == "ufo") {
			result = new int[] { 16, 5, 22, 20, 28, 15, 31, 20, 36, 15, 40, 15, 44, 10 };
			
		} else if (episodeName == "frozenstar") {
			result = new int[] { 18, 10, 24, 20, 28, 25, 33, 25, 36, 10, 40, 7, 44, 3 };
			
		} else if (episodeName == "cage" || episodeName == "varietypopstar" || episodeName == "colorstardust" || episodeName == "shiningcube") {
			result = new int[] { 16, 10, 20, 20, 24, 25, 28, 25, 30, 10, 35, 7, 38, 3 };
			
		} else if (episodePackage.isClearBlockerGame || episodePackage.isClearLayeredBlockGame) {
			result = new int[] { 16, 10, 22, 20, 28, 25, 31, 25, 36, 10, 40, 7, 44, 3 };

		} else if (episodePackage.itemLevel > 1) {
			result = new int[] { 16, 5, 22, 20, 28, 15, 31, 20, 36, 15, 40, 15, 44, 10 };

		} else if (upgradeLevel < -2) {
			result = new int[] { 6, 2, 9, 5, 15, 10, 22, 10, 28, 10, 32, 15, 39, 10, 50, 5 };
			
		} else if (upgradeLevel < -1) {
			result = new int[] { 6, 2, 10, 5, 16, 10, 23, 10, 28, 10, 33, 15, 39, 10, 50, 5 };
			
		} else if (upgradeLevel < 0) {
			result = new int[] { 6, 2, 11, 5, 17, 10, 24, 10, 29, 10, 34, 15, 39, 10, 50, 5 };
			
		} else if (upgradeLevel < 1) {
			// Returns the game data array reference itself. The queue builder only reads it, but
			// its slot counts must also total no more than 100.
			result = DataContainer<Root>.Data.gameData.generatorParam;
			
		} else if (upgradeLevel < 2) {
			result = new int[] { 6, 2, 13, 5, 19, 10, 26, 10, 31, 10, 36, 15, 40, 10, 50, 5 };
			
		} else if (upgradeLevel < 3) {
			result = new int[] { 6, 2, 14, 5, 20, 10, 27, 10, 32, 10, 37, 15, 40, 10, 50, 5 };
			
		} else {
			result = new int[] { 6, 2, 16, 5, 22, 10, 31, 10, 36, 10, 38, 15, 40, 10, 50, 5 };

		}

		return result;
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound. A target of 1000 or less gives 12
	/// to 40 touches, and the range narrows as the target grows, down to 8 or 9 above 4000.
	/// </summary>
	static int GetGeneratorTouchCountForScore (int needScore) {
		int result = 0;
		if (needScore <= 1000) {
			result = UnityEngine.Random.Range(12, 41);
		} else if (needScore <= 1500) {
			result = UnityEngine.Random.Range(12, 36);
		} else if (needScore <= 2000) {
			result = UnityEngine.Random.Range(12, 23);
		} else if (needScore <= 2500) {
			result = UnityEngine.Random.Range(12, 21);
		} else if (needScore <= 3000) {
			result = UnityEngine.Random.Range(12, 19);
		} else if (needScore <= 3500) {
			result = UnityEngine.Random.Range(12, 16);
		} else if (needScore <= 4000) {
			result = UnityEngine.Random.Range(10, 12);
		} else {
			result = UnityEngine.Random.Range(8, 10);
		}

		return result;
	}
	
	/// <summary>
	/// Returns the next touch count for the episode's generator. Score stages draw directly from
	/// GetGeneratorTouchCountForScore. Other stages read the next slot of a 100-slot queue that is
	/// built once per episode and replayed in the same order after it wraps.
	/// </summary>
	public static int GetGeneratorTouchCount(EpisodePackage episodePackage, int needScore)
	{
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetGeneratorTouchCount : episodePackage is null");

		int episodeNum = episodePackage.num;

		// 에피소드 레벨이 바뀌면 새로운 조합을 만든다.
		if (upgradeLevel != episodePackage.record.upgradeLevel) {
			upgradeLevel = episodePackage.record.upgradeLevel;
			upgradeLevelEpisodeNum = episodeNum;

			ResetGeneratorQueue( upgradeLevelEpisodeNum );
		}

		// 점수가있으면 여기서 체크
		if (needScore > 0) {
			return GetGeneratorTouchCountForScore(needScore);
		}
		
		// Each touch count is written into its number of distinct empty slots by random retry. The
		// inner loop ends only while enough zero slots remain, so the slot counts of a rule must
		// total at most 100. Unfilled slots yield 0.
		if (!generatorQueues.ContainsKey(episodeNum)) {
			int[] queue = new int[100];
			int[] rule = GetGeneratorRule (episodePackage);
			
			// Create Queue in First Time (100 banated blocks)
			for(int i = 0; i < rule.Length; i+=2) {
				int touchCount = rule[i];
				int slotCount = rule[i+1];
				
				while(slotCount > 0) {
					int slot = UnityEngine.Random.Range(0, 100);			
					
					if (queue[slot] == 0) {
						slotCount--;
						queue[slot] = touchCount;
					}
				}
			}

			generatorQueues.Add(episodeNum, queue);
			generatorQueueIdxs.Add(episodeNum, -1);
		}
		
		
		// Calculate Next Generator Touch Count
		generatorQueueIdxs[episodeNum] ++;
		
		// over 100, reset idx
		if (generatorQueueIdxs[episodeNum] >= 100) {
			// Wraps the read position, so after 100 calls the same random sequence repeats until
			// ResetGeneratorQueue discards it.
			generatorQueueIdxs[episodeNum] = 0;
		}
		
		int result = generatorQueues[episodeNum][ generatorQueueIdxs[episodeNum] ];

		// 클리어형태이면서...
		if (episodePackage.isClearBlockerGame || episodePackage.isClearLayeredBlockGame) {
			int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;
			if (result > 35) {
				if (prevBlockerCountIndex > 5) {
					result -= 4;
				} else if (prevBlockerCountIndex > 2) {
					result -= 2;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Drops both the queue and its read position, so the next GetGeneratorTouchCount rebuilds with
	/// a fresh random layout starting at slot 0. Unknown episode numbers are ignored.
	/// </summary>
	public static void ResetGeneratorQueue (int episodeNum)
	{
		if (generatorQueues.ContainsKey (episodeNum)) {
			generatorQueues.Remove (episodeNum);
		}

		if (generatorQueueIdxs.ContainsKey (episodeNum)) {
			generatorQueueIdxs.Remove (episodeNum);
		}
	}

	/// <summary>
	/// Recolors two to four cells in one board column for a bonus match and returns the same array
	/// it was given. GetValueByRate draws 0 to 99, so below 30 gives 2 cells (30%), below 80 gives
	/// 3 (50%), and the rest give 4 (20%). It relies on the dictionary enumerating keys in the
	/// ascending order they were added.
	/// </summary>
	public static byte[] GetChangedBlockForBonusMatch (byte[] blocks)
	{
		Debugger.Assert (blocks != null, "EpisodeHelper.GetChangedBlockForBonusMatch : blocks is null");

		Dictionary<int, int> rate = new Dictionary<int, int>();
		rate.Add (30, 2);
		rate.Add (80, 3);
		rate.Add (100, 4);

		int changeCount = GetValueByRate (rate, 100);

		List<int> useColors = new List<int> ();
		int newColor = 0;

		// The color range depends on the count: 2 picks from 3 to 9, 3 from 1 to 5, and 4 from 1
		// to 8, because Range excludes its upper bound.
		while (useColors.Count < changeCount) {
			switch (changeCount) {
			case 2:
				newColor = UnityEngine.Random.Range (3, 10);
				break;
			case 3:
				newColor = UnityEngine.Random.Range (1, 6);
				break;
			case 4:
				newColor = UnityEngine.Random.Range (1, 9);
				break;
			}

			int repeatCount = 0;
			for (int i = 0, cnt = useColors.Count; i < cnt; i++) {
				if (useColors.Contains (newColor)) {
					repeatCount ++;
				}
			}

			if (repeatCount < 2) {
				useColors.Add (newColor);
			}
		}

		while (changeCount > 0) {
			// Row times ten plus nine gives 9, 19, through 99, the last cell of each ten-cell row.
			// That column needs at least changeCount cells valued 10 or less, or this loop never
			// ends.
			int cell = UnityEngine.Random.Range (0, 10) * 10 + 9;
			
			// A cell already recolored holds its color plus 10, at least 11, so this check also
			// keeps one cell from being chosen twice.
			if (blocks[cell] > 10) {
				continue;
			}

			changeCount--;
			// Reads the colors from the end of the list while counting down, storing the color
			// plus 10. For example, color 3 is written as 13.
			blocks[cell] = (byte)(useColors[changeCount] + 10);
		}

		return blocks;
	}

	/// <summary>
	/// Returns the blocker codes the player must clear, each mapped to its required count. Most
	/// episodes set a single goal of blockerCount. An unknown name only logs the name and returns
	/// an empty dictionary.
	/// </summary>
	public static Dictionary<int, int> GetGoalBlocker(EpisodePackage episodePackage, int blockerCount, int iceCreamBlockNum)
	{
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetGoleBlocker : episodePackage is null");

		string episodeName = episodePackage.name;
		Dictionary<int, int> goalBlockers = new Dictionary<int, int>();

		if (episodeName == "icecream") {
			// Ice cream uses the block number supplied by the caller as the goal key, not a fixed
			// code.
			goalBlockers.Add(iceCreamBlockNum, blockerCount);

		} else if (episodeName == "jollyfish") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_JELLY, blockerCount);

		} else if (episodeName == "stardust1") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_STAR, blockerCount);
			
		} else if (episodeName == "bubble") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_BUBBLE, blockerCount);

		} else if (episodeName == "stardust2") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_STAR, blockerCount);

		} else if (episodeName == "movebomb") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_JELLY, blockerCount);

		} else if (episodeName == "cage") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_CAGE, blockerCount);

		} else if (episodeName == "colorstardust") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_SHINIGSTAR, blockerCount);

		} else if (episodeName == "fullmoon") {
			// Full moon stages set two goals. The star count is blockerCount, and the half-moon
			// count comes from fullmoonCountTable at the record's indices. For example, indices 0
			// and 0 select key 30 and 3 half moons.
			int prevMoveCountIndex = episodePackage.record.prevMoveCountIndex;
			int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;

			int moveCount = fullmoonTableKeys[prevMoveCountIndex];
			int count = fullmoonCountTable [moveCount][prevBlockerCountIndex];
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_REGENERATOR_HALFMOON, count);
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_STAR, blockerCount);

		} else if (episodeName == "shiningcube" || episodeName == "frozenstar") {
			int[] blockers = new int[]{
				(int)BLOCK_CODE.BLOCK_BLOCKER_HARDJELLY_BLUE,
				(int)BLOCK_CODE.BLOCK_BLOCKER_HARDJELLY_RED,
				(int)BLOCK_CODE.BLOCK_BLOCKER_HARDJELLY_GREEN,
				(int)BLOCK_CODE.BLOCK_BLOCKER_HARDJELLY_PURPLE,
				(int)BLOCK_CODE.BLOCK_BLOCKER_HARDJELLY_YELLOW
			};

			// Range excludes 5, so between one and four of the five hard-jelly colors are used.
			int blockerTypeCount = UnityEngine.Random.Range(1, 5);

			// The lambda receives indices from the range 0 to blockerTypeCount minus 1. It mutates
			// the captured blockerCount and blockerTypeCount, so each share is recomputed from
			// what is left. For example, 20 blockers over 3 types give 6, then 14/2 = 7, then the
			// remaining 7.
			BMCommon.BMTool.ExecuteForEachRandomIndex (0, blockerTypeCount - 1, (int i) => {
				if (blockerTypeCount > 1) {
					int repeatBlockerCount = blockerCount / blockerTypeCount;
					
					// A share that rounds down to 0 adds no goal but still uses up a type. The
					// last type always receives whatever count remains.
					if (repeatBlockerCount > 0) {
						blockerCount -= repeatBlockerCount;
						goalBlockers.Add(blockers[i], repeatBlockerCount);
					}
					
					blockerTypeCount --;
					
					return true;
				} else if (blockerTypeCount > 0) {
					goalBlockers.Add(blockers[i], blockerCount);
					
					blockerTypeCount --;
					
					return true;
				} else {
					return false;
				}
			});

		} else if (episodeName == "aurorabomb") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_BUBBLE, blockerCount);

		} else if (episodeName == "varietypopstar") {
			goalBlockers.Add((int)BLOCK_CODE.BLOCK_BLOCKER_CAGE, blockerCount);

		} else {
			UnityEngine.Debug.Log(episodeName);
		}
		
		return goalBlockers;
	}
	/// <summary>
	/// Turns part of the deactivated cells back into moon blockers. Later stages get lower rates;
	/// for example, stages 16 to 29 use 25% full and 10% half. Counts are truncated, and a total
	/// above 20 is scaled down to exactly 20: 100 cells at stage 3 give 40 and 15, scaled by 20/55
	/// to 14 full and 6 half.
	/// </summary>
	static void GetRegenBlockForFullmoon(int stageNum, List<BlockControl> deActivatedBlocks) {
		float fullRate = 0.4f;
		float halfRate = 0.15f;
		int regenable = deActivatedBlocks.Count;

		if (stageNum >= 30) { 
			fullRate = 0.2f;
			halfRate = 0.1f;
		} else if (stageNum >= 16) {
			fullRate = 0.25f;
			halfRate = 0.1f;
		} else if (stageNum >= 11) {
			fullRate = 0.3f;
			halfRate = 0.1f;
		} else if (stageNum >= 6) {
			fullRate = 0.35f;
			halfRate = 0.15f;
		} else {
			fullRate = 0.4f;
			halfRate = 0.15f;
		}
		
		int fullmoonCount = (int)(regenable * fullRate);
		int halfmoonCount = (int)(regenable * halfRate);

		int sumCount = fullmoonCount + halfmoonCount;
		
		if (sumCount > 20) {
			float adjRate = 20f / sumCount;
			fullmoonCount = (int)(fullmoonCount * adjRate);
			halfmoonCount = 20 - fullmoonCount;
		}
		
		// The callback places full moons first, then half moons, and returns false once both
		// counts reach zero.
		BMCommon.BMTool.ExecuteForEachRandomIndex(0, regenable - 1, (i) => {
			
			if (fullmoonCount > 0) {
				deActivatedBlocks[i].Init(deActivatedBlocks[i].X, 
				                          deActivatedBlocks[i].Y,
				                          (byte)BLOCK_CODE.BLOCK_BLOCKER_REGENERATOR_FULLMOON);
				fullmoonCount --;
				return true;
			} else if (halfmoonCount > 0) {
				deActivatedBlocks[i].Init(deActivatedBlocks[i].X, 
				                          deActivatedBlocks[i].Y,
				                          (byte)BLOCK_CODE.BLOCK_BLOCKER_REGENERATOR_HALFMOON);
				halfmoonCount --;
				return true;
			} else {
				return false;
			}
		});
	}

	/// <summary>
	/// Only full moon, shining cube and frozen star regenerate blockers. Any other name leaves the
	/// list untouched.
	/// </summary>
	public static void GetRegenBlock(string episodeName, int stageNum, List<BlockControl> deActivatedBlocks) {
		if (episodeName == "fullmoon") {
			GetRegenBlockForFullmoon(stageNum, deActivatedBlocks);

		} else if (episodeName == "shiningcube" || episodeName == "frozenstar") {
			int regenable = deActivatedBlocks.Count;
			// Regenerates 40% of the deactivated cells, truncated and capped at 20. For example,
			// 60 cells give 24, capped to 20. Each cell becomes one of the hard-jelly codes 45 to
			// 49.
			int regenCount = Mathf.Min((int)(regenable * 0.4f), 20);

			BMCommon.BMTool.ExecuteForEachRandomIndex(0, regenable - 1, (i) => {
				
				if (regenCount > 0) {
					deActivatedBlocks[i].Init(deActivatedBlocks[i].X, 
					                          deActivatedBlocks[i].Y,
					                          (byte)UnityEngine.Random.Range(45, 50));
					regenCount --;
					return true;
				} else {
					return false;
				}
			});
		}
	}

	/// <summary>
	/// Returns the new pair of move-count index and difficulty index, drawn with the record's
	/// previous pair to avoid repeats. Unknown names fall back to the jelly fish bands, matching
	/// the fallback in GetMapTableInfo, so the indices stay within the table that will read them.
	/// </summary>
	public static int[] GetMapTableIndex (EpisodePackage episodePackage, int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetMapTableIndex : episodePackage is null");

		int[] result = null;
		
		if (episodePackages.Count == 0) {
			GetValidEpisodePackage ();
		}

		string episodeName = episodePackage.name;

		if (episodeName == "icecream") {
			result = GetIceCreamTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "jollyfish") {
			result = GetJollyFishTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "stardust1") {
			result = GetStarDustTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "stardust2") {
			result = GetStarDustTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "colorstardust") {
			result = GetColorStarDustTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "bubble") {
			result = GetBubbleTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "movebomb") {
			result = GetMoveBombTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "cage") {
			result = GetCageTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "shiningcube") {
			result = GetShiningcubeTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "fullmoon") {
			result = GetFullmoonTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "aurorabomb") {
			result = GetAuroraBombTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "frozenstar") {
			result = GetFrozenStarTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else if (episodeName == "varietypopstar") {
			result = GetVarietyPopstarTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		} else {
			result = GetJollyFishTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);

		}

		return result;
	}

	/// <summary>
	/// Draws a move index uniformly from 0 to moveKeyMaxIndex minus 1 and a difficulty index from
	/// the weighted rates. A draw is rejected only when the previous pair sat in the low corner or
	/// the high corner and the new pair does too. The low corner means move, difficulty and their
	/// sum are all at or below the min arguments; the high corner means all are at or above the max
	/// arguments.
	/// </summary>
	static int[] GetValidBlocker (Dictionary<int, int> rates, int lastKey, int moveKeyMaxIndex, int prevMCIndex, int prevDIndex,
	                              int moveMinIndex, int difficultyMinIndex, int sumMinIndex,
	                              int moveMaxIndex, int difficultyMaxIndex, int sumMaxIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;

		while(true) {
			moveCountIndex = UnityEngine.Random.Range (0, moveKeyMaxIndex);
			difficultyIndex = GetValueByRate (rates, lastKey);

			// For example, in ice cream stages below 6 the low corner is only (0,0) and the high
			// corner is only (1,2). After a (0,0) stage, both (0,0) and (1,2) are redrawn, so two
			// extreme stages never come in a row. The loop cannot end if every possible draw lies
			// in a corner.
			if ((prevMCIndex <= moveMinIndex && prevDIndex <= difficultyMinIndex && (prevMCIndex + prevDIndex) <= sumMinIndex) ||
			    (prevMCIndex >= moveMaxIndex && prevDIndex >= difficultyMaxIndex && (prevMCIndex + prevDIndex) >= sumMaxIndex)) {
				if ((moveCountIndex <= moveMinIndex && difficultyIndex <= difficultyMinIndex && (moveCountIndex + difficultyIndex) <= sumMinIndex) ||
				    (moveCountIndex >= moveMaxIndex && difficultyIndex >= difficultyMaxIndex && (moveCountIndex + difficultyIndex) >= sumMaxIndex)) {
					continue;
				}
			}

			break;
		}

		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;

		return result;
	}

	/// <summary>
	/// Picks one of four rate bands by stage number. Each band passes its own rates, move-index
	/// range and corner limits to GetValidBlocker. The chosen pair is then copied into a fresh
	/// two-element array.
	/// </summary>
	public static int[] GetIceCreamTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;
		
		if (stageNum >= 16) {
			// 5%, 10%, 20%, 20%, 25%, 15%, 5%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 5 , 1 }, { 15, 2 }, { 35, 4 }, { 55, 5 }, { 80, 6 }, { 95, 7 }, { 100, 8 } 
			};
			
			// From stage 16 the difficulty index is 1 to 8, never 0, so the 3-move reduction for
			// difficulty 0 never applies here.
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           2, 2, 2,
			                           3, 6, 11);
			
		} else if (stageNum >= 11) {
			// 1%, 9%, 15%, 38%, 37%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 1, 0 }, { 10, 1 }, { 25, 2 }, { 63, 4 }, { 100, 5 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           1, 1, 1,
			                           4, 4, 9);
		} else if (stageNum >= 6) {
			// 30%, 30%, 40%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 30, 0 }, { 60, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 4, prevMoveCountIndex, prevDifficultyIndex,
			                           0, 0, 0,
			                           3, 2, 5);
		} else {
			// 33%, 33%, 33%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 33, 0 }, { 66, 1 }, { 99, 2 } };
			
			// With lastKey 99, the draw runs from 0 to 98 and always falls under a key. Only move
			// indices 0 and 1 (15 or 20 moves) are possible in these early stages.
			mapIndex = GetValidBlocker(rates, 99, 2, prevMoveCountIndex, prevDifficultyIndex,
			                           0, 0, 0,
			                           1, 2, 3);
		}

		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Same banding as ice cream, but stages 6 to 10 allow all six move counts, and the earliest
	/// stages allow move indices 0 to 2.
	/// </summary>
	public static int[] GetJollyFishTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;
		
		if (stageNum >= 16) {
			// 3%, 3%, 8%, 10%, 30%, 30%, 16%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 3, 1 }, { 6, 2 }, { 14, 3 }, { 24, 4 }, { 54, 5 }, { 84, 6 }, { 100, 7 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          2, 2, 2,
			                          3, 5, 10);
		} else if (stageNum >= 11) {
			// 5%, 5%, 30%, 30%, 30%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 5, 1 }, { 10, 2 }, { 40, 3 }, { 70, 4 }, { 100, 5 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          1, 1, 1,
			                          4, 4, 9);
		} else if (stageNum >= 6) {
			// 10%, 40%, 50%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 10, 0 }, { 50, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          5, 2, 7);
		} else {
			// 30%, 40%, 30%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 30, 0 }, { 70, 1 }, { 100, 2 } };
			
			// The first five stages draw move indices 0 to 2 (15 to 25 moves) and difficulty 0 to
			// 2. Difficulty 0 then takes only 2 moves off for jelly fish.
			mapIndex = GetValidBlocker(rates, 100, 3, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          2, 2, 4);
		}
		
		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Stages 30 and above draw difficulty 1 to 15 against bubbleTable's sixteen columns. Earlier
	/// stages share GetCommonTable, whose index never exceeds 8.
	/// </summary>
	public static int[] GetStarDustTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 1%, 1%, 5%, 5%, 5%, 6%, 7%, 8%, 12%, 13%, 14%, 8%, 7%, 5%, 3%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 1,  1  }, { 2,  2  }, { 7,  3  }, { 12, 4  }, { 17, 5  },
				{ 23, 6  }, { 30, 7  }, { 38, 8  }, { 50, 9  }, { 63, 10 },
				{ 77, 11 }, { 85, 12 }, { 92, 13 }, { 97, 14 }, { 100, 15 } };
			
			// High corner: move index 2 or more, difficulty 12 or more, and a sum of at least 17.
			// For example, move 5 with difficulty 12 qualifies, while move 4 with difficulty 12
			// sums to 16 and does not.
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          3, 4, 4,
			                          2, 12, 17);
		} else {
			mapIndex = GetCommonTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);
		}

		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Stage 30 and above draws difficulty 2 to 12, within the thirteen columns of the shared
	/// commonTable. Earlier stages use the common bands.
	/// </summary>
	public static int[] GetColorStarDustTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 1%, 5%, 6%, 7%, 10%, 12%, 13%, 15%, 13%, 12%, 6%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 1,  2  }, { 6,  3  }, { 12, 4  }, { 19, 5  }, { 29, 6  }, 
				{ 41, 7  }, { 54, 8  }, { 69, 9  }, { 82, 10 }, { 94, 11 }, 
				{ 100, 12 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          3, 5, 5,
			                          2, 9, 14);
		} else {
			mapIndex = GetCommonTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);
		}

		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Uses the same stage-30 weights and corner limits as the star dust episodes, because both
	/// read the same sixteen-column table.
	/// </summary>
	public static int[] GetBubbleTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 1%, 1%, 5%, 5%, 5%, 6%, 7%, 8%, 12%, 13%, 14%, 8%, 7%, 5%, 3%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 1,  1  }, { 2,  2  }, { 7,  3  }, { 12, 4  }, { 17, 5  },
				{ 23, 6  }, { 30, 7  }, { 38, 8  }, { 50, 9  }, { 63, 10 },
				{ 77, 11 }, { 85, 12 }, { 92, 13 }, { 97, 14 }, { 100, 15 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          3, 4, 4,
			                          2, 12, 17);
		} else {
			mapIndex = GetCommonTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);
		}

		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// The shared banding for episodes that have no early-stage table of their own. The
	/// GetValidBlocker array is returned directly, and callers copy it. Its difficulty index never
	/// exceeds 8, so every table that uses it needs at least nine columns.
	/// </summary>
	public static int[] GetCommonTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int[] mapIndex = null;


		if (stageNum >= 16) {
			// 3%, 3%, 10%, 10%, 10%, 20%, 22%, 22% 
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 3, 1 }, { 6, 2 }, { 16, 3 }, { 26, 4 }, { 36, 5 }, 
				{ 56, 6 }, { 78, 7 }, { 100, 8 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          2, 3, 3,
			                          3, 6, 11);
		} else if (stageNum >= 11) {
			// 10%, 10%, 26%, 27%, 27% 
			Dictionary<int, int> rates = new Dictionary<int, int> { { 10, 1 }, { 20, 2 }, { 46, 3 }, { 73, 4 }, { 100, 5 } };


			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          1, 2, 2,
			                          4, 4, 9);
		} else if (stageNum >= 6) {
			// 10%, 45%, 45% 
			Dictionary<int, int> rates = new Dictionary<int, int> { { 10, 0 }, { 55, 1 }, { 100, 2 } };

			// Stages 6 to 10 allow move indices 0 to 3 (15 to 30 moves). The high corner is move 3
			// with difficulty 2, so two such stages in a row are redrawn.
			mapIndex = GetValidBlocker(rates, 100, 4, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          3, 2, 5);
		} else {
			// 20%, 40%, 40% 
			Dictionary<int, int> rates = new Dictionary<int, int> { { 20, 0 }, { 60, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 2, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          1, 2, 3);
		}
		
		return mapIndex;
	}

	/// <summary>
	/// Follows the jelly fish weights for stages 11 and above, but narrows the move range for
	/// earlier stages to keep indices under moveBombTable's eight columns.
	/// </summary>
	public static int[] GetMoveBombTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 16) {
			// 3%, 3%, 8%, 10%, 30%, 30%, 16%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 3, 1 }, { 6, 2 }, { 14, 3 }, { 24, 4 }, { 54, 5 }, { 84, 6 }, { 100, 7 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          2, 2, 2,
			                          3, 5, 10);
		} else if (stageNum >= 11) {
			// 5%, 5%, 30%, 30%, 30%
			Dictionary<int, int> rates = new Dictionary<int, int> { { 5, 1 }, { 10, 2 }, { 40, 3 }, { 70, 4 }, { 100, 5 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          1, 1, 1,
			                          4, 4, 9);
		} else if (stageNum >= 6) {
			// 10%, 40%, 50%
			Dictionary<int, int> rates = new Dictionary<int, int> { { 10, 0 }, { 50, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 4, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          3, 2, 5);
		} else {
			// 30%, 40%, 30%
			Dictionary<int, int> rates = new Dictionary<int, int> { { 30, 0 }, { 70, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 2, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          1, 2, 3);
		}
		
		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// The only episode besides full moon with five bands. The extra stage-30 band draws difficulty
	/// 1 to 11 against cageTable's twelve columns.
	/// </summary>
	public static int[] GetCageTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 2%, 3%, 6%, 7%, 8%, 8%, 10%, 13%, 20%, 13%, 10%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 2,  1  }, { 5,  2  }, { 11,  3 }, { 18,  4 }, { 26, 5 },
				{ 34, 6 }, { 44, 7 }, { 57, 8 }, { 77, 9 }, { 90, 10 },
				{ 100, 11 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           3, 4, 4,
			                           2, 8, 13);
		} else if (stageNum >= 16) {
			// 3%, 3%, 10%, 10%, 10%, 20%, 22%, 22%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 3, 1 }, { 6, 2 }, { 16, 3 }, { 26, 4 }, { 36, 5 }, 
				{ 56, 6 }, { 78, 7 }, { 100, 8 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           2, 3, 3,
			                           3, 6, 11);
		} else if (stageNum >= 11) {
			// 15%, 15%, 25%, 25%, 20% 
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 15, 1 }, { 30, 2 }, { 55, 3 }, { 80, 4 }, { 100, 5 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           1, 2, 2,
			                           4, 4, 9);
		} else if (stageNum >= 6) {
			// 10%, 45%, 45% 
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 10, 0 }, { 55, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 4, prevMoveCountIndex, prevDifficultyIndex,
			                           0, 0, 0,
			                           3, 2, 5);
		} else {
			// 20%, 40%, 40% 
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 20, 0 }, { 60, 1 }, { 100, 2 }};
			
			mapIndex = GetValidBlocker(rates, 100, 2, prevMoveCountIndex, prevDifficultyIndex,
			                           0, 0, 0,
			                           1, 2, 3);
		}
		
		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Uses the same weights as color stardust and variety popstar, since all three read
	/// commonTable through aliases.
	/// </summary>
	public static int[] GetShiningcubeTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 1%, 5%, 6%, 7%, 10%, 12%, 13%, 15%, 13%, 12%, 6%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 1,  2  }, { 6,  3  }, { 12, 4  }, { 19, 5  }, { 29, 6  }, 
				{ 41, 7  }, { 54, 8  }, { 69, 9  }, { 82, 10 }, { 94, 11 }, 
				{ 100, 12 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          3, 5, 5,
			                          2, 9, 14);
		} else {
			mapIndex = GetCommonTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);
		}

		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Its move index 0 to 5 maps to 30 to 55 moves through fullmoonTableKeys. The same pair later
	/// also selects the half-moon goal in GetGoalBlocker.
	/// </summary>
	public static int[] GetFullmoonTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 3%, 5%, 5%, 5%, 8%, 10%, 12%, 15%, 14%, 13%, 10%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 3,  1  }, { 8,  2  }, { 13, 3  }, { 18, 4  }, { 26, 5  }, 
				{ 36, 6  }, { 48, 7  }, { 63, 8 }, { 77, 9 }, { 90, 10 },
				{ 100, 11 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           3, 4, 4,
			                           2, 8, 13);
		} else if (stageNum >= 16) {
			// 5%, 5%, 10%, 10%, 10%, 22%, 22%, 16% 
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 5, 1 }, { 10, 2 }, { 20, 3 }, { 30, 4 }, { 40, 5 }, 
				{ 62, 6 }, { 84, 7 }, { 100, 8 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           2, 3, 3,
			                           3, 6, 11);
		} else if (stageNum >= 11) {
			// 10%, 10%, 26%, 27%, 27% 
			Dictionary<int, int> rates = new Dictionary<int, int> { { 10, 1 }, { 20, 2 }, { 46, 3 }, { 73, 4 }, { 100, 5 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                           1, 2, 2,
			                           4, 4, 9);
		} else if (stageNum >= 6) {
			// 10%, 45%, 45% 
			Dictionary<int, int> rates = new Dictionary<int, int> { { 10, 0 }, { 55, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 4, prevMoveCountIndex, prevDifficultyIndex,
			                           0, 0, 0,
			                           3, 2, 5);
		} else {
			// 20%, 40%, 40% 
			Dictionary<int, int> rates = new Dictionary<int, int> { { 20, 0 }, { 60, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 2, prevMoveCountIndex, prevDifficultyIndex,
			                           0, 0, 0,
			                           1, 2, 3);
		}
		
		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Stages 16 and above draw difficulty up to 8, the last of auroraBombTable's nine columns.
	/// </summary>
	public static int[] GetAuroraBombTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 16) {
			// 3%, 3%, 8%, 10%, 20%, 25%, 16%, 15%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 3, 1 }, { 6, 2 }, { 14, 3 }, { 24, 4 }, { 44, 5 }, 
				{ 69, 6 }, { 85, 7 }, { 100, 8 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          2, 3, 3,
			                          3, 6, 11);
		} else if (stageNum >= 11) {
			// 5%, 5%, 30%, 30%, 30%
			Dictionary<int, int> rates = new Dictionary<int, int> { { 5, 1 }, { 10, 2 }, { 40, 3 }, { 70, 4 }, { 100, 5 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          1, 2, 2,
			                          4, 4, 9);
		} else if (stageNum >= 6) {
			// 10%, 40%, 50%
			Dictionary<int, int> rates = new Dictionary<int, int> { { 10, 0 }, { 50, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 4, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          3, 2, 5);
		} else {
			// 30%, 40%, 30%
			Dictionary<int, int> rates = new Dictionary<int, int> { { 30, 0 }, { 70, 1 }, { 100, 2 } };
			
			mapIndex = GetValidBlocker(rates, 100, 2, prevMoveCountIndex, prevDifficultyIndex,
			                          0, 0, 0,
			                          1, 2, 3);
		}
		
		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Stage 30 and above draws difficulty 2 to 11 against frozenStarTable's twelve columns, with a
	/// high corner of difficulty 8 or more.
	/// </summary>
	public static int[] GetFrozenStarTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 1%, 5%, 6%, 7%, 10%, 12%, 13%, 18%, 15%, 13%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 1,  2  }, { 6,  3  }, { 12, 4  }, { 19, 5  }, { 29, 6  }, 
				{ 41, 7  }, { 54, 8  }, { 72, 9  }, { 87, 10 }, { 100, 11 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          3, 5, 5,
			                          2, 8, 13);
		} else {
			mapIndex = GetCommonTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);
		}

		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Identical to the color stardust and shining cube selection, on the shared commonTable.
	/// </summary>
	public static int[] GetVarietyPopstarTable(int stageNum, int prevMoveCountIndex, int prevDifficultyIndex) {
		int moveCountIndex = 0;
		int difficultyIndex = 0;
		int[] mapIndex = null;

		if (stageNum >= 30) {
			// 1%, 5%, 6%, 7%, 10%, 12%, 13%, 15%, 13%, 12%, 6%
			Dictionary<int, int> rates = new Dictionary<int, int> { 
				{ 1,  2  }, { 6,  3  }, { 12, 4  }, { 19, 5  }, { 29, 6  },
				{ 41, 7  }, { 54, 8  }, { 69, 9  }, { 82, 10 }, { 94, 11 }, 
				{ 100, 12 } };
			
			mapIndex = GetValidBlocker(rates, 100, 6, prevMoveCountIndex, prevDifficultyIndex,
			                          3, 5, 5,
			                          2, 9, 14);
		} else {
			mapIndex = GetCommonTable (stageNum, prevMoveCountIndex, prevDifficultyIndex);
		}

		moveCountIndex = mapIndex [0];
		difficultyIndex = mapIndex [1];
		
		int[] result = new int[2];
		result [0] = moveCountIndex;
		result [1] = difficultyIndex;
		
		return result;
	}

	/// <summary>
	/// Two-level lookup: the move index picks a key, and that key with the difficulty index picks a
	/// blocker count. For example, cage with indices 3 and 5 gives 30 moves and cageTable[30][5] =
	/// 21 blockers. Indices outside a table's range throw.
	/// </summary>
	public static int[] GetMapTableInfo (EpisodePackage episodePackage, int moveCountIndex, int difficultyIndex)
	{
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetMapTableInfo : episodePackage is null");

		int moveCount = 0;
		int blockerCount = 0;

		if (episodePackages.Count == 0) {
			GetValidEpisodePackage ();
		}

		string episodeName = episodePackage.name;

		if (episodeName == "icecream") {
			moveCount = iceCreamTableKeys [moveCountIndex];
			blockerCount = iceCreamTable [moveCount] [difficultyIndex];

		} else if (episodeName == "jollyfish") {
			moveCount = jollyFishTableKeys [moveCountIndex];
			blockerCount = jollyFishTable [moveCount] [difficultyIndex];

		} else if (episodeName == "stardust1") {
			moveCount = starDustTableKeys [moveCountIndex];
			blockerCount = starDustTable [moveCount] [difficultyIndex];
			
		} else if (episodeName == "stardust2") {
			moveCount = starDustTableKeys [moveCountIndex];
			blockerCount = starDustTable [moveCount] [difficultyIndex];

		} else if (episodeName == "colorstardust") {
			moveCount = colorStarDustTableKeys [moveCountIndex];
			blockerCount = colorStarDustTable [moveCount] [difficultyIndex];

		} else if (episodeName == "bubble") {
			moveCount = bubbleTableKeys [moveCountIndex];
			blockerCount = bubbleTable [moveCount] [difficultyIndex];

		} else if (episodeName == "movebomb") {
			moveCount = moveBombTableKeys [moveCountIndex];
			blockerCount = moveBombTable [moveCount] [difficultyIndex];

		} else if (episodeName == "cage") {
			moveCount = cageTableKeys [moveCountIndex];
			blockerCount = cageTable [moveCount] [difficultyIndex];

		} else if (episodeName == "shiningcube") {
			moveCount = shiningcubeTableKeys [moveCountIndex];
			blockerCount = shiningcubeTable [moveCount] [difficultyIndex];

		} else if (episodeName == "fullmoon") {
			moveCount = fullmoonTableKeys [moveCountIndex];
			blockerCount = fullmoonTable [moveCount] [difficultyIndex];

		} else if (episodeName == "aurorabomb") {
			moveCount = auroraBombTableKeys [moveCountIndex];
			blockerCount = auroraBombTable [moveCount] [difficultyIndex];

		} else if (episodeName == "frozenstar") {
			moveCount = frozenStarTableKeys [moveCountIndex];
			blockerCount = frozenStarTable [moveCount] [difficultyIndex];

		} else if (episodeName == "varietypopstar") {
			moveCount = varietyPopstarTableKeys [moveCountIndex];
			blockerCount = varietyPopstarTable [moveCount] [difficultyIndex];

		} else {
			moveCount = jollyFishTableKeys [moveCountIndex];
			blockerCount = jollyFishTable [moveCount] [difficultyIndex];

		}

		// 0난이도인 경우 이동수 -3
		if (difficultyIndex == 0) {
			if (episodeName == "jollyfish") {
				moveCount -= 2;
			} else {
				moveCount -= 3;
			}

		}

		int[] result = new int[2];
		result [0] = moveCount;
		result [1] = blockerCount;

		return result;
	}

	/// <summary>
	/// Draws the next stage's indices from the record's previous pair, converts them to a blocker
	/// count, and picks a random map among those stored under that count. The record is updated and
	/// saved only when a map was picked, so the board getters keep reading the old indices
	/// otherwise.
	/// </summary>
	public static void SetMapInfo (EpisodePackage episodePackage, int stageNum)
	{
		Debugger.Assert (episodePackage != null, "EpisodeHelper.SetMapInfo : episodePackage is null");

		int prevMoveCountIndex = episodePackage.record.prevMoveCountIndex;
		int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;

		int[] mapTableIndex = GetMapTableIndex (episodePackage, stageNum, prevMoveCountIndex, prevBlockerCountIndex);
		int moveCountIndex = mapTableIndex [0];
		int blockerCountIndex = mapTableIndex [1];

		int[] mapInfo = GetMapTableInfo (episodePackage, moveCountIndex, blockerCountIndex);

		int blockerCount = mapInfo[1];
		int mapNum = -1;

		// A clear-blocker episode without blocker map data leaves mapNum at -1, so nothing is
		// written to the record.
		if (episodePackage.isClearBlockerGame) {
			if (episodePackage.blockerMapData != null) {
				InitMap (episodePackage, "blocker");
				// The blocker count is the inner dictionary key. The map data must contain a list
				// for every count the episode's table can produce, and the list must not be empty.
				mapNum = UnityEngine.Random.Range(0, blocksMapDatas[episodePackage.num][blockerCount].Count);
			}
		} else if (episodePackage.isClearLayeredBlockGame) {
			InitMap (episodePackage, "layer");
			mapNum = UnityEngine.Random.Range(0, layerMapDatas[episodePackage.num][blockerCount].Count);
		} else {
			if (episodePackage.blockerMapData != null) {
				InitMap (episodePackage, "blocker");
				mapNum = UnityEngine.Random.Range(0, blocksMapDatas[episodePackage.num][blockerCount].Count);
			}
		}

		// 맵번호를 생성한 경우에만 마지막 맵 난이도정보와 맵번호를 갱신한다.
		if (mapNum != -1) {
			episodePackage.record.prevMoveCountIndex = moveCountIndex;
			episodePackage.record.prevBlockerCountIndex = blockerCountIndex;
			episodePackage.record.mapNum = mapNum;

			// Persists the new indices and map number that the later board getters depend on.
			episodePackage.SaveContext ();
		}
	}

	/// <summary>
	/// Builds the difficulty-to-maps dictionary for one episode and map kind, once. Any type string
	/// other than "blocker" or "layer" uses the blocker-life maps. Two map sets with the same
	/// difficulty value make Add throw.
	/// </summary>
	static void InitMap(EpisodePackage episodePackage, string type) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.InitMap : episodePackage is null");

		Dictionary<int, List<MapData>> mapsByDifficulty = new Dictionary<int, List<MapData>>();
		Dictionary<int, Dictionary<int, List<MapData>>> target;
		BlockerMapData[] maps = null;
		
		if (type == "blocker") {
			maps = episodePackage.blockerMapData;
			target = blocksMapDatas;
		} else if (type == "layer") {
			maps = episodePackage.layerMapData;
			target = layerMapDatas;
		} else {
			maps = episodePackage.blockerLifeMapData;
			target = blockerLifeMapDatas;
		}
		
		// Once an episode has an entry, later calls return at once, so changes to the package's
		// map arrays after the first build are not seen.
		if (target.Count == 0 || !target.ContainsKey(episodePackage.num)) {
			for(int i = 0, cnt = maps.Length; i < cnt; i++) {
				List<MapData> difficultyMaps = new List<MapData>();
				
				for (int j = 0, jCnt = maps[i].mapDatas.Length; j < jCnt; j++) {
					difficultyMaps.Add(maps[i].mapDatas[j]);
				}
				
				mapsByDifficulty.Add(maps[i].difficulty, difficultyMaps);
			}
			
			target.Add(episodePackage.num, mapsByDifficulty);
		}
	}
	
	/// <summary>
	/// Returns four values: the board (the caller's array, changed in place), the move count, the
	/// goal blocker count, and the ice cream color or -1. It reads the indices and map number that
	/// SetMapInfo saved, and passes the board through unchanged when the episode has no blocker map
	/// data.
	/// </summary>
	public static object[] GetBlocksInfo (EpisodePackage episodePackage, byte[] blocks, int stageNum) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetBlocksInfo : episodePackage is null");
		Debugger.Assert (blocks != null, "EpisodeHelper.GetBlocksInfo : blocks is null");

		int prevMoveCountIndex = episodePackage.record.prevMoveCountIndex;
		int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;
		
		int[] mapInfo = GetMapTableInfo(episodePackage, prevMoveCountIndex, prevBlockerCountIndex);
		
		int moveCount = mapInfo[0];
		int blockerCount = mapInfo[1];
		
		object[] result = new object[4];
		result[3] = -1;
		
		if (episodePackage.blockerMapData == null) {
			result[0] = blocks;
			result[1] = moveCount;
			result[2] = blockerCount;
		} else {
			InitMap(episodePackage, "blocker");
			
			int mapNum = episodePackage.record.mapNum;

			// Even shiningcube stages keep the given board and scatter blockerCount hard blockers over
			// plain-color cells (1..5). The board needs at least that many such cells, or the loop
			// never ends.
			if (episodePackage.name == "shiningcube" && (stageNum % 2 == 0)) {
				int cnt = blockerCount;
				while (cnt > 0) {
					int cell = UnityEngine.Random.Range(0, 100);
					
					// skip empty
					if (0 < blocks[cell] && blocks[cell] <= 5) {
						cnt --;
						blocks[cell] = (byte)UnityEngine.Random.Range(45, 50);
					} else {
						continue;
					}
				}
			} else {
				// Map cells with value 0 leave the caller's cell as it was. Every other value
				// overwrites it.
				byte[] rawBlocks = blocksMapDatas[episodePackage.num][blockerCount][mapNum].mapData;
				
				int iceCreamColor = 0;

				if (episodePackage.name == "icecream") {
					// Range excludes 33, so the color is 31 or 32. It replaces every map cell
					// valued above 30 and is returned as the fourth result.
					iceCreamColor = UnityEngine.Random.Range(31, 33);
					result[3] = iceCreamColor;
				}
				
				for(int i = 0; i < 100; i++) {
					int blockValue = System.Convert.ToInt32(rawBlocks[i]);

					// skip empty
					if (blockValue == 0) {
						continue;
					}
					
					if (blockValue > 30) {
						// random ice-cream replace
						blocks[i] = iceCreamColor == 0 ? rawBlocks[i] : (byte)iceCreamColor;
						
					} else {
						blocks[i] = rawBlocks[i];
					}
				}

				// 보름달에스테이지 블럭 초기화
				if (episodePackage.name == "fullmoon") {
					// Derived from the move count, not the table's blocker count. For example, 30
					// moves give 12 full moons placed first, then 3 half moons, each on a cell
					// holding a plain value 1 to 5. The board must have that many such cells for
					// the loop to finish.
					int regenable = (int)(moveCount * 0.4f);
					int halfmoonGoal = (int)(moveCount * 0.1f);

					while(regenable > 0 || halfmoonGoal > 0) {
						int cell = UnityEngine.Random.Range(0, 100);
						
						// skip empty
						if (0 < blocks[cell] && blocks[cell] <= 5) {
							if (regenable > 0) {
								blocks[cell] = (byte)BLOCK_CODE.BLOCK_BLOCKER_REGENERATOR_FULLMOON;
								regenable --;
							} else {
								blocks[cell] = (byte)BLOCK_CODE.BLOCK_BLOCKER_REGENERATOR_HALFMOON;
								halfmoonGoal --;
							}
						} else {
							continue;
						}
					}					
				} else if (episodePackage.name == "frozenstar") {
					// Like even shining cube stages, this scatters blockerCount random hard
					// jellies (codes 45 to 49) over plain cells after the map is copied.
					int cnt = blockerCount;
					while (cnt > 0) {
						int cell = UnityEngine.Random.Range(0, 100);
						
						// skip empty
						if (0 < blocks[cell] && blocks[cell] <= 5) {
							cnt --;
							blocks[cell] = (byte)UnityEngine.Random.Range(45, 50);
						} else {
							continue;
						}
					}
				}
				
			}
			result[0] = blocks;
			result[1] = moveCount;
			
			// For these two episodes the blockers are scattered at runtime, so the goal is the
			// table count. Other episodes use the count stored with the chosen map.
			if (episodePackage.name == "shiningcube" || episodePackage.name == "frozenstar") {
				result[2] = blockerCount;
			} else {
				result[2] = blocksMapDatas[episodePackage.num][blockerCount][mapNum].blockerCount;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Rebuilds the same board as GetBlocksInfo without the other results. Here the ice cream color
	/// is chosen by episode number 7 instead of by name, and the color is not returned.
	/// </summary>
	public static byte[] GetBlocks (EpisodePackage episodePackage, byte[] blocks, int stageNum) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetBlocks : episodePackage is null");
		Debugger.Assert (blocks != null, "EpisodeHelper.GetBlocks : blocks is null");

		if (episodePackage.blockerMapData == null) {
			return blocks;
		}
		
		InitMap(episodePackage, "blocker");
		
		int prevMoveCountIndex = episodePackage.record.prevMoveCountIndex;
		int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;

		int[] mapInfo = GetMapTableInfo(episodePackage, prevMoveCountIndex, prevBlockerCountIndex);
		
		int moveCount = mapInfo[0];
		int blockerCount = mapInfo[1];

		int mapNum = episodePackage.record.mapNum;

		// Odd-numbered shining cube stages take the map copy branch below instead, so only even
		// stages keep the caller's board and scatter blockers onto it.
		if (episodePackage.name == "shiningcube" && (stageNum % 2 == 0)) {
			int cnt = blockerCount;
			while (cnt > 0) {
				int cell = UnityEngine.Random.Range(0, 100);
				
				// skip empty
				if (0 < blocks[cell] && blocks[cell] <= 5) {
					cnt --;
					blocks[cell] = (byte)UnityEngine.Random.Range(45, 50);
				} else {
					continue;
				}
			}
		} else {
			byte[] rawBlocks = blocksMapDatas[episodePackage.num][blockerCount][mapNum].mapData;
			
			int iceCreamColor = 0;

			if(episodePackage.num == 7) {
				iceCreamColor = UnityEngine.Random.Range(31, 33);
			}
			
			for(int i = 0; i < 100; i++) {
				int blockValue = System.Convert.ToInt32(rawBlocks[i]);

				// skip empty
				if (blockValue == 0) {
					continue;
				}
				
				if (blockValue > 30) {
					// random ice-cream replace
					blocks[i] = iceCreamColor == 0 ? rawBlocks[i] : (byte)iceCreamColor;
					
				} else {
					blocks[i] = rawBlocks[i];
				}
			}

			// 보름달에스테이지 블럭 초기화
			if (episodePackage.name == "fullmoon") {
				int regenable = (int)(moveCount * 0.4f);
				int halfmoonGoal = (int)(moveCount * 0.1f);

				while(regenable > 0 || halfmoonGoal > 0) {
					int cell = UnityEngine.Random.Range(0, 100);
					
					// skip empty
					if (0 < blocks[cell] && blocks[cell] <= 5) {
						if (regenable > 0) {
							blocks[cell] = (byte)BLOCK_CODE.BLOCK_BLOCKER_REGENERATOR_FULLMOON;
							regenable --;
						} else {
							blocks[cell] = (byte)BLOCK_CODE.BLOCK_BLOCKER_REGENERATOR_HALFMOON;
							halfmoonGoal --;
						}
					} else {
						continue;
					}
				}					
			} else if (episodePackage.name == "frozenstar") {
				int cnt = blockerCount;
				while (cnt > 0) {
					int cell = UnityEngine.Random.Range(0, 100);
					
					// skip empty
					if (0 < blocks[cell] && blocks[cell] <= 5) {
						cnt --;
						blocks[cell] = (byte)UnityEngine.Random.Range(45, 50);
					} else {
						continue;
					}
				}
			}
		}

		return blocks;
	}
	
	/// <summary>
	/// Returns the layer map's cell array, the move count, and the blocker count stored with that
	/// map, all selected by the record's saved indices and map number. It returns null when the
	/// episode has no layer maps.
	/// </summary>
	public static object[] GetLayeredBlocksInfo (EpisodePackage episodePackage) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetLayeredBlocksInfo : episodePackage is null");

		if (episodePackage.layerMapData == null) {
			return null;
		} else {
			InitMap(episodePackage, "layer");
			
			int prevMoveCountIndex = episodePackage.record.prevMoveCountIndex;
			int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;
			
			int[] mapInfo = GetMapTableInfo(episodePackage, prevMoveCountIndex, prevBlockerCountIndex);
			
			int moveCount = mapInfo[0];
			int blockerCount = mapInfo[1];
			
			int mapNum = episodePackage.record.mapNum;
			
			object[] result = new object[3];
			result[0] = layerMapDatas[episodePackage.num][blockerCount][mapNum].mapData;
			result[1] = moveCount;
			result[2] = layerMapDatas[episodePackage.num][blockerCount][mapNum].blockerCount;
			
			return result;
		}
		
	}
	
	/// <summary>
	/// Returns only the cell array of the layer map chosen by SetMapInfo, or null when the episode
	/// has no layer maps.
	/// </summary>
	public static byte[] GetLayeredBlocks (EpisodePackage episodePackage) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetLayeredBlocks : episodePackage is null");

		if (episodePackage.layerMapData == null) {
			return null;
		}
		
		InitMap(episodePackage, "layer");
		
		int prevMoveCountIndex = episodePackage.record.prevMoveCountIndex;
		int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;

		int[] mapInfo = GetMapTableInfo(episodePackage, prevMoveCountIndex, prevBlockerCountIndex);

		int blockerCount = mapInfo[1];
		
		int mapNum = episodePackage.record.mapNum;

		return layerMapDatas[episodePackage.num][blockerCount][mapNum].mapData;
	}
	
	/// <summary>
	/// Returns the per-cell fuse lives for the stage. It returns null when the episode has neither
	/// life maps nor generated bombs. In bomb episodes it also writes bomb codes into the caller's
	/// blocks array.
	/// </summary>
	public static byte[] GetBlockerLifes (EpisodePackage episodePackage, byte[] blocks, int touchLimit, int stageNum, bool isContinue) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetBlockerLifes : episodePackage is null");
		Debugger.Assert (blocks != null, "EpisodeHelper.GetBlockerLifes : blocks is null");

		byte[] rawBlockerLifes = null;

		if (episodePackage.blockerLifeMapData != null) {
			InitMap(episodePackage, "blockerlife");
						
			int prevMoveCountIndex = episodePackage.record.prevMoveCountIndex;
			int prevBlockerCountIndex = episodePackage.record.prevBlockerCountIndex;
			
			int[] mapInfo = GetMapTableInfo(episodePackage, prevMoveCountIndex, prevBlockerCountIndex);
			
			int blockerCount = mapInfo[1];
			
			int mapNum = episodePackage.record.mapNum;

			rawBlockerLifes = blockerLifeMapDatas[episodePackage.num][blockerCount][mapNum].mapData;
		}

		if (episodePackage.isGenerateBomb) {
			if (rawBlockerLifes == null) {
				rawBlockerLifes = new byte[AccessOption.CELL_X * AccessOption.CELL_Y];
			}

			// A continued stage restores bombs and lives from comma-separated record strings, one
			// entry per cell. Only values in the bomb range (40 to 44 for move bomb, 57 for aurora
			// bomb) are written back into blocks.
			if (isContinue) {
				string[] splitedBakedBlock = episodePackage.record.stageBakedBlocks.Split(',');

				for(int i = 0, cnt = splitedBakedBlock.Length; i < cnt; i++) {					
					int bombNum = System.Convert.ToInt32(splitedBakedBlock[i]);

					if (episodePackage.name == "movebomb") {
						if (40 <= bombNum && bombNum <= 44) {
							blocks[i] = (byte)bombNum;
						}
					} else if (episodePackage.name == "aurorabomb") {
						if (bombNum == 57) {
							blocks[i] = (byte)bombNum;
						}
					}
				}

				string[] splitedBakedBlockerLifes = episodePackage.record.stageBakedBlockerLifes.Split(',');

				for(int i = 0, cnt = splitedBakedBlockerLifes.Length; i < cnt; i++) {					
					int blockerLife = System.Convert.ToInt32(splitedBakedBlockerLifes[i]);
					rawBlockerLifes[i] = (byte)blockerLife;
				}
				
			} else {
				object[] bombRate = GetBombRate (episodePackage.name, stageNum);
				float bombCountRate = (float)bombRate [0];
				float fuseRate = (float)bombRate [1];

				// Bomb count and average fuse both scale with the touch limit. For example, a
				// limit of 30 at move bomb stage 3 (0.3 and 0.8) gives 9 bombs and an average fuse
				// of 24.
				int totalBomb = (int)(touchLimit * bombCountRate);
				int bombPerTakes = (int)(touchLimit * fuseRate);

				int sumTouchCount = totalBomb * bombPerTakes;
				
				int remainTouchCount = 0;
				while (totalBomb > 0) {
					int cell = UnityEngine.Random.Range(0, 100);
					
					// skip empty
					if (0 < blocks[cell] && blocks[cell] <= 5) {
						totalBomb --;
						
						if (episodePackage.name == "movebomb") {
							// Plain colors 1 to 5 become bomb codes 40 to 44, so each bomb keeps
							// its color.
							blocks[cell] += 39;
						} else if (episodePackage.name == "aurorabomb") {
							blocks[cell] = 57;
						}
						
						// Bombs are fused in pairs that average bombPerTakes. The first gets a
						// random fuse of fuseRate plus or minus 0.2 times the limit. The second
						// gets twice bombPerTakes minus that value: with a first fuse of 21 and an
						// average of 24, the second is 27.
						if (remainTouchCount == 0) {
							float touchRateByTake = UnityEngine.Random.Range(fuseRate - 0.2f, fuseRate + 0.2f);
							
							remainTouchCount = (int)(touchLimit * touchRateByTake);
							rawBlockerLifes[cell] = (byte)remainTouchCount;
						} else {
							remainTouchCount = bombPerTakes * 2 - remainTouchCount;
							rawBlockerLifes[cell] = (byte)remainTouchCount;
							
							// When one bomb would be left unpaired, the carried value is set to
							// bombPerTakes, so that last bomb receives exactly the average, 24 in
							// the example above.
							if (totalBomb == 1) {
								remainTouchCount = bombPerTakes;
							} else {
								remainTouchCount = 0;
							}
						}
						
					} else {
						continue;
					}
				}
			}
		}
		
		return rawBlockerLifes;
	}

	/// <summary>
	/// Returns the bomb count rate and fuse rate as boxed floats, unboxed by cast in the caller.
	/// Names other than the two bomb episodes get the defaults of 0.3 and 0.8.
	/// </summary>
	static object[] GetBombRate (string episodeName, int stageNum) {
		float bombCountRate = 0.3f;
		float fuseRate = 0.8f;

		if(episodeName == "movebomb") { 
			if (stageNum <= 5) {
				bombCountRate = 0.3f;
				fuseRate = 0.8f;
			} else if (stageNum <= 10) {
				bombCountRate = 0.3f;
				fuseRate = 0.7f;
			} else if (stageNum <= 15) {
				bombCountRate = 0.4f;
				fuseRate = 0.8f;
			} else {
				bombCountRate = 0.4f;
				fuseRate = 0.7f;
			}
			
		} else if (episodeName == "aurorabomb") {
			if (stageNum <= 5) {
				bombCountRate = 0.5f;
				fuseRate = 0.6f;
			} else if (stageNum <= 10) {
				bombCountRate = 0.5f;
				fuseRate = 0.6f;
			} else if (stageNum <= 15) {
				bombCountRate = 0.55f;
				fuseRate = 0.6f;
			} else {
				bombCountRate = 0.55f;
				fuseRate = 0.55f;
			}
		}

		object[] result = new object[2];
		result [0] = bombCountRate;
		result [1] = fuseRate;

		return result;
	}

	/// <summary>
	/// For shining cube and frozen star the difficulty argument is itself the goal count, because
	/// their blockers are scattered and not stored with a map. Other episodes read the count from
	/// the map at that difficulty key and index.
	/// </summary>
	public static int GetBlockerCount (EpisodePackage episodePackage, int difficulty, int mapNum) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetBlockerCount : episodePackage is null");

		InitMap(episodePackage, "blocker");
		
		if (episodePackage.name == "shiningcube" || episodePackage.name == "frozenstar") {
			return difficulty;
		} else {
			return blocksMapDatas[episodePackage.num][difficulty][mapNum].blockerCount;
		}
	}
	
	/// <summary>
	/// Reads the blocker count stored with the chosen layer map. The difficulty argument is the
	/// blocker-count key used by InitMap's dictionaries.
	/// </summary>
	public static int GetLayeredBlockCount (EpisodePackage episodePackage, int difficulty, int mapNum) {
		Debugger.Assert (episodePackage != null, "EpisodeHelper.GetLayeredBlockCount : episodePackage is null");

		InitMap(episodePackage, "layer");

		return layerMapDatas[episodePackage.num][difficulty][mapNum].blockerCount;
	}

	/// <summary>
	/// Tries random colors from 1 to 5. A color qualifies when the board reports at least 8 matched
	/// blocks in at least 2 match groups. The first qualifying color yields a single chain-crush
	/// condition, and an empty list means none qualified.
	/// </summary>
	static List<ClearCondition> BonusMatchClearConditions (BoardControl boardControl)
	{
		List<ClearCondition> result = new List<ClearCondition> ();

		List<int> colors = new List<int> (new int[]{ 1, 2, 3, 4, 5 });

		for (int i = 0; i < 5; i++) {
			int colorIdx = colors[UnityEngine.Random.Range(0, colors.Count)];
			// The board's result holds the matched block count first and the match type count
			// second.
			int[] colorResult = boardControl.MatchedBlockCountByColor (colorIdx);
			int matchedBlockCount = colorResult [0];
			int matchedTypeCount = colorResult [1];

			if (matchedBlockCount >= 8 && matchedTypeCount >= 2) {
				for (int j = 0; j < 10; i++) {
					int count = GetBlockCount();

					// The required chain must leave at least three matched blocks spare. For
					// example, 10 matched blocks accept counts up to 7.
					if (count <= matchedBlockCount - 3)	{
						result.Add (new CrushChainBlock ((BlockControl.BLOCK_COLOR)colorIdx, count));
						return result;
					}
				}
			}

			// Removes the tried color from the pool so the next draw picks another one.
			colors.Remove (colorIdx);
		}

		return result;
	}

	/// <summary>
	/// Draws 0 to 99 and maps it to a chain size: 25% give 4, 20% give 5, 25% give 6, 10% give 7
	/// and 20% give 8. This stays within the bonus tables' keys.
	/// </summary>
	static int GetBlockCount () {
		int rand = UnityEngine.Random.Range (0, 100);
		int result = 0;

		if (rand < 25) {
			result = 4;
		} else if (rand < 45) {
			result = 5;
		} else if (rand < 70) {
			result = 6;
		} else if (rand < 80) {
			result = 7;
		} else {
			result = 8;
		}

		return result;
	}

	/// <summary>
	/// Cumulative weighted pick: a number from 0 to lastKey minus 1 is drawn, and the value of the
	/// first key above it is returned. For example, with {10:0, 55:1, 100:2} a draw of 42 gives 1.
	/// A draw at or above every key returns 0, so the last key should be at least lastKey.
	/// </summary>
	static int GetValueByRate (Dictionary<int, int> rates, int lastKey) {
		int rand = UnityEngine.Random.Range(0, lastKey);

		int result = 0;
		
		foreach(int i in rates.Keys) {
			if (rand < i) {
				result = rates [i];
				break;
			}
		}

		return result;
	}

	public static bool IsTutorialBlocks (string tutorialId, int episodeNum) {
		string[] useIds = new string[]{
			"classic_basic",
			"episode_shootingstar", 
			"episode_bigbang", 
			"episode_ufo",
			"episode_icecream",
			"episode_jollyfish",
			"episode_stardust1",
			"episode_stardust2",
			"episode_bubble",
			"episode_movebomb",
			"episode_cage",
			"episode_shiningcube",
			"episode_colorstardust",
			"episode_fullmoon",
			"episode_aurorabomb",
			"episode_frozenstar",
			"episode_varietypopstar"
		};
		
		// The id must be in the list, and the raw package array entry at position episodeNum must
		// have tutorial map data. That array includes hidden packages and is indexed by position,
		// not by the num field.
		if (System.Array.IndexOf (useIds, tutorialId) > -1 && DataContainer<Root>.Data.episodePackage[episodeNum].tutorialMapData != null) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Returns the score targets for the stages in order. Episode 6 has its own list and episodes
	/// above 3 share another. Episodes 1 to 3 get the default old table, and episode 0 picks an old
	/// table by the value stored in PlayerPrefs.
	/// </summary>
	public static int[] SetTargetScore (int episodeNum) {
		int[] target;

		if(episodeNum == 6) {
			target = new int[]{
				1000, 1700, 2200, 2200, 3200, 2200, 3200, 3700, 3200, 3200, 
				4200, 3200, 3200, 4200, 3200, 3200, 4200, 3200, 4200, 3200, 
				4200, 3200, 4500, 4500, 4500, 4500, 4500, 4500, 4500, 4500, 
				4500, 4500, 4500, 4500, 4500, 4500, 4500, 4500, 4500, 4500, 
				4500, 4500, 4500, 5500, 4500, 4500, 4500, 5500, 4500, 4500, 
				4500, 5500, 4500, 4500, 4500, 5500, 4500, 4500, 4500, 5500, 
				4500, 4500, 5500, 5500, 4500, 4500, 5500, 5500, 4500, 4500, 
				5500, 5500, 4500, 4500, 5500, 5500, 4500, 4500, 5500, 5500, 
				4500, 5500, 5500, 5500, 5500, 4500, 5500, 5500, 5500, 5500, 
				4500, 5500, 5500, 5500, 5500, 4500, 5500, 5500, 5500, 5500
			};
		} else if (episodeNum > 3) {
			target = new int[]{
				1000, 1500, 2000, 2000, 3000, 2000, 3000, 3500, 3000, 3000, 
				4000, 3000, 3000, 4000, 3000, 3000, 4000, 3000, 4000, 3000, 
				4000, 3000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 5000, 4000, 4000, 4000, 5000, 4000, 4000, 
				4000, 5000, 4000, 4000, 4000, 5000, 4000, 4000, 4000, 5000, 
				4000, 4000, 5000, 5000, 4000, 4000, 5000, 5000, 4000, 4000, 
				5000, 5000, 4000, 4000, 5000, 5000, 4000, 4000, 5000, 5000, 
				4000, 5000, 5000, 5000, 5000, 4000, 5000, 5000, 5000, 5000, 
				4000, 5000, 5000, 5000, 5000, 4000, 5000, 5000, 5000, 5000
			};
		} else if (episodeNum > 0) {
			// Passing 2 matches neither explicit case, so these episodes always get the default
			// old table.
			target = SetOldTargetScore (2);
		} else {
			int expired = GetOldTargetScoreExpired ();
			target = SetOldTargetScore (expired);
		}

		return target;
	}

	/// <summary>
	/// Returns the stored value, or 0 when the key was never saved. SetOldTargetScore maps 0 and 1
	/// to explicit tables and any other value to the default.
	/// </summary>
	public static int GetOldTargetScoreExpired () {
		int result = 2;

		result = PlayerPrefs.GetInt ("OldTargetScoreExpired", 0);
	
		return result;
	}

	/// <summary>
	/// Values 0 and 1 select tables that differ only from the 44th entry on, where value 1 mixes in
	/// 5000 targets. Every other value selects the default table, which rises gradually over the
	/// first stages.
	/// </summary>
	static int[] SetOldTargetScore (int expired) {
		int[] target; 

		switch (expired) {
		case 0:
			target = new int[]{
				1000, 1500, 2000, 2000, 3000, 2000, 3000, 3500, 3000, 3000, 
				4000, 3000, 3000, 4000, 3000, 3000, 4000, 3000, 4000, 3000, 
				4000, 3000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000
			};
			break;
		case 1:
			target = new int[]{
				1000, 1500, 2000, 2000, 3000, 2000, 3000, 3500, 3000, 3000, 
				4000, 3000, 3000, 4000, 3000, 3000, 4000, 3000, 4000, 3000, 
				4000, 3000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 4000, 
				4000, 4000, 4000, 5000, 4000, 4000, 4000, 5000, 4000, 4000, 
				4000, 5000, 4000, 4000, 4000, 5000, 4000, 4000, 4000, 5000, 
				4000, 4000, 5000, 5000, 4000, 4000, 5000, 5000, 4000, 4000, 
				5000, 5000, 4000, 4000, 5000, 5000, 4000, 4000, 5000, 5000, 
				4000, 5000, 5000, 5000, 5000, 4000, 5000, 5000, 5000, 5000, 
				4000, 5000, 5000, 5000, 5000, 4000, 5000, 5000, 5000, 5000
			};
			break;
		default:
			target = new int[]{
				1000, 1000, 1000, 1500, 1500, 1500, 2000, 1500, 2000, 2000, 
				2500, 2000, 2500, 2500, 3000, 2500, 3000, 3000, 3500, 3500, 
				4000, 3500, 4000, 4500, 4000, 4000, 4000, 3000, 4000, 4000, 
				4000, 3000, 4000, 4000, 4000, 3000, 4000, 4000, 4000, 3000, 
				5000, 4000, 4000, 4000, 5000, 4000, 4000, 4000, 5000, 4000, 
				4000, 4000, 5000, 4000, 4000, 4000, 5000, 4000, 4000, 4000, 
				5000, 4000, 4000, 4000, 5000, 4000, 4000, 4000, 5000, 4000, 
				4000, 4000, 5000, 4000, 4000, 4000, 5000, 4000, 4000, 4000, 
				5000, 5000, 4000, 4000, 5000, 5000, 4000, 4000, 5000, 5000, 
				4000, 4000, 5000, 4000, 4000, 5000
			};
			break;
		}

		return target;
	}

	/// <summary>
	/// Only stores the editor flag and item level in their static fields.
	/// </summary>
	public static void SetEditor (bool _isEditor, int itemLevel) {
		isEditor = _isEditor;
		itemLevelForEditor = itemLevel;
	}
}
