/*
 * Fills an SX by SY board, stored column-major at x * SY + y, with colored runs: SXY is split into
 * numTouch lengths, and each one, longest first, is laid as a connected run sweeping rightward
 * across columns. The shared vacancy array counts each column's empty cells and must be recomputed
 * after every board change. Cells that no run reached are counted and, unless perfect, given a
 * color unlike their neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger = PriveLio.Diagnostics.Debugger;

public static class RNGenerator
{
	public static int SX = 9;
	public static int SY = 9;
	/// <summary>
	/// Computed once at type initialisation, so changing SX or SY afterwards leaves SXY at its old
	/// product.
	/// </summary>
	public static int SXY = SX * SY;

	static byte[] board;
	static int[] vacancy;

	/// <summary>
	/// Fisher–Yates shuffle in place; k runs over 0..n because the integer Random.Range excludes
	/// its upper bound.
	/// </summary>
	static void Randomize(int[] source)
	{
		int n = source.Length;
		while (n > 1)
		{
			n--;
			int k = UnityEngine.Random.Range(0, n + 1);
			int value = source[k];
			source[k] = source[n];
			source[n] = value;
		}
	}

	/// <summary>
	/// Callers pass the working copy while building a run, and the committed board to roll back.
	/// </summary>
	static void UpdateVacancy(byte[] _board)
	{
		for (var x = 0; x < SX; ++x)
		{
			vacancy[x] = 0;
			for (var y = 0; y < SY; ++y)
			{
				if (_board[x * SY + y] == 0)
				{
					vacancy[x]++;
				}
			}
		}
	}

	/// <summary>
	/// Inserts rCnt cells of color at row r0 and pushes filled cells up by rCnt. It refuses if the
	/// run would touch its own color below it, in the pushed cell above it, or in the next column.
	/// </summary>
	static bool RenderSegment(byte[] _board, int col, int r0, int rCnt, byte color)
	{
		Debugger.Assert(r0 + rCnt <= SY);
		Debugger.Assert(rCnt <= vacancy[col]);

		if (r0 + rCnt > SY)
			return false;

		if (rCnt > vacancy[col])
			return false;

		if (_board[col * SY + r0] == color)
			return false;

		if (r0 > 0 && _board[col * SY + r0 - 1] == color)
			return false;

		if (col < SX - 1)
		{
			int nx = col + 1;
			for (var y = r0; y < r0 + rCnt; ++y)
			{
				if (_board[nx * SY + y] == color)
					return false;
			}
		}

		// row 삽입
		if (_board[col * SY + r0] != 0)
		{
			// Assumes filled cells sit contiguously from row 0; with vacancy 5, r0 2 and rCnt 2,
			// rows 3 and 2 move to 5 and 4.
			for (var row = SY - vacancy[col] - 1; row >= r0; --row)
			{
				int pivot = col * SY + row;
				if (_board[pivot] != 0)
				{
					_board[pivot + rCnt] = _board[pivot];
					_board[pivot] = 0;
				}
			}
		}

		// color 설정
		for (var row = r0; row < r0 + rCnt; ++row)
		{
			int pivot = col * SY + row;
			_board[pivot] = color;
		}

		return true;
	}

	/// <summary>
	/// Sums empty cells from col rightward, stopping at the first full column; vacancies 3, 2, 0, 4
	/// give 5.
	/// </summary>
	static int GetVacancyRoomAfter(int col)
	{
		if (col == SX)
			col = SX - 1;
		Debugger.Assert(col >= 0 && col < SX, col.ToString());

		int vrm = 0;
		for (var nx = col; nx < SX; ++nx)
		{
			if (vacancy[nx] == 0)
				return vrm;
			vrm += vacancy[nx];
		}
		return vrm;
	}

	static int GetLowestVacant(int col)
	{
		int v = SY;

		for (var x = col; x < SX; ++x)
		{
			if (vacancy[x] < v)
				v = vacancy[x];
		}

		return v;
	}

	/// <summary>
	/// Leftmost column with the most empty cells; returns 0 when every column is full.
	/// </summary>
	static int GetMaxVacantCol()
	{
		int vm = 0, c = 0;

		for (var x = 0; x < SX; ++x)
		{
			if (vacancy[x] > vm) {
				vm = vacancy[x];
				c = x;
			}
		}

		return c;
	}

	/// <summary>
	/// Returns the run's start cell index, or -1 when no column has room or a placement check
	/// fails.
	/// </summary>
	static int GenerateColorSegment(byte color, int segLen)
	{
		int x = -1, y = -1;

		// 시작 위치
		int col = GetMaxVacantCol();

		if (GetVacancyRoomAfter(col) < segLen)
		{
			col = -1;
			for (var x1 = 1; x1 < SX; ++x1)
			{
				if (GetVacancyRoomAfter(x1) >= segLen) 
				{
					col = x1;
					break;
				}
			}

			if (col == -1)
				return -1;
		}

		x = col;

		byte[] b = new byte[SXY];
		Array.Copy(board, 0, b, 0, SXY);

		int y0limit = 0;
		int y1limit = SY - vacancy[col];

		while (true)
		{
			// A negative vrm means later columns cannot hold the rest, so this column takes at
			// least -vrm cells.
			int rndLenMin = 1;
			int vrm = GetVacancyRoomAfter(col + 1) - segLen;
			if (vrm < 0) 
				rndLenMin = -vrm;

			// The bound is exclusive, so rlen stays below both this column's vacancy and segLen;
			// with ample room it is at most 2.
			int rndLenLimit = UnityEngine.Mathf.Min(vacancy[col] - 1, segLen);
			if (vrm > segLen * 2)
				rndLenLimit = UnityEngine.Mathf.Min(3, rndLenLimit);

			// The last column takes the whole remainder; equal bounds make Random.Range return
			// that value.
			if (col == SX - 1)
			{
				rndLenMin = segLen;
				rndLenLimit = segLen;
			}

			int rlen = UnityEngine.Random.Range(rndLenMin, rndLenLimit);

			// Keeps this run's rows overlapping the previous column's y0limit..y1limit span.
			int r = UnityEngine.Random.Range(
				UnityEngine.Mathf.Max(y0limit - rlen + 1, 0),
				UnityEngine.Mathf.Clamp(y1limit - rlen + 1, 0, SY - vacancy[col]));

			if (y == -1)
				y = r;

			if (!RenderSegment(b, col, r, rlen, color))
			{
				// Vacancy may still reflect the discarded copy, so it is rebuilt from the
				// committed board.
				UpdateVacancy(board);
				return -1;
			}

			UpdateVacancy(b);

			col++;
			segLen -= rlen;

			if (segLen == 0)
				break;

			if (col == SX)
            {
				Debugger.Assert(segLen == 0);
				break;
            }

			y0limit = r;
			// Caps the next span at the top filled row of the tallest remaining column.
			y1limit = UnityEngine.Mathf.Min(r + rlen - 1, SY - GetLowestVacant(col) - 1);

			if (y0limit > y1limit)
			{
				var tmp = y0limit;
				y0limit = y1limit;
				y1limit = tmp;
			}

			Debugger.Assert(col <= SX, col + " ] " + segLen);
			Debugger.Assert(segLen >= 0);
		}

		Array.Copy(b, 0, board, 0, SXY);

		return x * SY + y;
	}

	static void Print(byte[] board)
    {
		string s = string.Empty;
		for (var y = SY - 1; y >= 0; --y)
		{
			string s2 = string.Empty;
			for (var x = 0; x < SX; ++x) {
				int d = x * SY + y;
				s2 += board[d] + " ";
			}
			s += s2 + "\n";
		}
		UnityEngine.Debug.Log(s);
	}

	/// <summary>
	/// Empty cells after the last Make, counted before any filling.
	/// </summary>
	public static int lastHoleCnt = 0;

	/// <summary>
	/// Picks a color from 1..maxVal that differs from all four neighbours; if none exists, any
	/// color from 1..maxVal.
	/// </summary>
	static byte FindDisconnColor(int x, int y, int maxVal)
    {
		List<int> l = Enumerable.Range(1, maxVal).ToList();

		if (y < SY - 1)
			l.Remove(board[x * SY + y + 1]);

		if (y > 0)
			l.Remove(board[x * SY + y - 1]);

		if (x > 0)
			l.Remove(board[(x - 1) * SY + y]);

		if (x < SX - 1)
			l.Remove(board[(x + 1) * SY + y]);

		if (l.Count == 0)
			return (byte)UnityEngine.Random.Range(1, maxVal + 1);
		else
			return (byte)l[UnityEngine.Random.Range(0, l.Count)];
	}

	/// <summary>
	/// List.Remove drops only one occurrence, so a duplicated value can survive a matching
	/// neighbour.
	/// </summary>
	static byte FindDisconnColor(int x, int y, int[] values)
	{
		List<int> l = new List<int>(values);

		if (y < SY - 1)
			l.Remove(board[x * SY + y + 1]);

		if (y > 0)
			l.Remove(board[x * SY + y - 1]);

		if (x > 0)
			l.Remove(board[(x - 1) * SY + y]);

		if (x < SX - 1)
			l.Remove(board[(x + 1) * SY + y]);

		if (l.Count == 0)
			return (byte)values[UnityEngine.Random.Range(0, values.Length)];
		else
			return (byte)l[UnityEngine.Random.Range(0, l.Count)];
	}

	public static byte[] Make(int maxVal, int numTouch, bool perfect = false)
	{
		Debugger.Assert(maxVal > 0 && numTouch > 0 && numTouch <= 50);
		UnityEngine.Debug.Log("Generator.Make maxVal:" + maxVal + " numTouch:" + numTouch);

		// segment 길이 구하기
		float len = (float)SXY / numTouch;
		List<int> ll = new List<int>();

		int ll_limit = (int)(len * 2);
		// Pairs of lengths sum to ll_limit so each pair averages around the mean. For SXY 81 and
		// numTouch 10, len is 8.1, and ll_limit is (int)16.2 = 16.
		for (var t = 0; t < numTouch / 2; ++t)
		{
			int l0 = UnityEngine.Random.Range(UnityEngine.Mathf.Max((int)(len / 2), 2), (int)(len * 1.5f));
			ll.Add(l0);
			ll.Add(ll_limit - l0);
		}

		// For numTouch 10 the five pairs sum to 80, and the last length grows by 1 to reach 81;
		// for 9, four pairs give 72 and 9 is appended.
		int sum = ll.Sum();
		if (numTouch % 2 == 1)
		{
			ll.Add(SXY - sum);
		}
		else
		{
			ll[ll.Count - 1] = SXY - (sum - ll[ll.Count - 1]);
		}

		sum = ll.Sum();

		Debugger.Assert(sum == SXY, "sum is " + sum);

		// Longest segments go first, while the board is emptiest.
		ll.Sort((a, b) => { return b.CompareTo(a); });

		board = new byte[SXY];
		vacancy = Enumerable.Repeat(SY, SX).ToArray();

		int nextColorIdx = 0;
		int[] colorSet = Enumerable.Range(1, maxVal).ToArray();
		Randomize(colorSet);

		for (var n = 0; n < ll.Count; ++n)
		{
			int seglen = ll[n];

			// The index advances before use, so the first segment takes colorSet[1 % length].
			nextColorIdx = (nextColorIdx + 1) % colorSet.Length;

			int nextColor = colorSet[nextColorIdx];

			int seglenOffset = 0;
			int b = -1;
			bool checkOtherColor = false;
			// A failure switches color once and then shrinks the length by one per retry; below 2
			// the segment is dropped, leaving holes.
			while (seglen - seglenOffset >= 2)
			{
				b = GenerateColorSegment((byte)nextColor, seglen - seglenOffset);
				if (b >= 0)
					break;

                if (!checkOtherColor)
                {
					checkOtherColor = true;
					nextColorIdx = (nextColorIdx + 1) % colorSet.Length;
					nextColor = colorSet[nextColorIdx];
				}
                else
					seglenOffset++;
			}
		}

		UpdateVacancy(board);
		lastHoleCnt = 0;

		for (var x = 0; x < SX; ++x)
		{
			for (var y = 0; y < SY; ++y)
			{
				int k = x * SY + y;
				if (board[k] == 0)
				{
					lastHoleCnt++;

					if (!perfect)
						board[k] = FindDisconnColor(x, y, maxVal);
				}
			}
		}

		return board;
	}


	// Generate 함수 오버로딩

	public static byte[] Make(int[] values, int numTouch, bool perfect = false)
	{
		Debugger.Assert(values != null && numTouch > 0 && numTouch <= 50);
		UnityEngine.Debug.Log("Generator.Make _ numTouch:" + numTouch);

		// segment 길이 구하기
		float len = (float)SXY / numTouch;
		List<int> ll = new List<int>();

		int ll_limit = (int)(len * 2);
		for (var t = 0; t < numTouch / 2; ++t)
		{
			int l0 = UnityEngine.Random.Range(UnityEngine.Mathf.Max((int)(len / 2), 2), (int)(len * 1.5f));
			ll.Add(l0);
			ll.Add(ll_limit - l0);
		}

		int sum = ll.Sum();
		if (numTouch % 2 == 1)
		{
			ll.Add(SXY - sum);
		}
		else
		{
			ll[ll.Count - 1] = SXY - (sum - ll[ll.Count - 1]);
		}

		sum = ll.Sum();
		Debugger.Assert(sum == SXY, "sum is " + sum);

		ll.Sort((a, b) => { return b.CompareTo(a); });

		board = new byte[SXY];
		vacancy = Enumerable.Repeat(SY, SX).ToArray();

		int nextColorIdx = 0;
		int[] colorSet = values;
		// Colors are the values plus one, written into the caller's array, which Randomize then
		// shuffles in place.
		for (var z = 0; z < colorSet.Length; ++z) colorSet[z]+=1;
		Randomize(colorSet);

		for (var n = 0; n < ll.Count; ++n)
		{
			int seglen = ll[n];

			nextColorIdx = (nextColorIdx+1) % colorSet.Length;

			int nextColor = colorSet[nextColorIdx];

			int seglenOffset = 0;
			int b = -1;
			bool checkOtherColor = false;
			while (seglen - seglenOffset >= 2)
			{
				b = GenerateColorSegment((byte)nextColor, seglen - seglenOffset);
				if (b >= 0) 
					break;

				if (!checkOtherColor)
				{
					checkOtherColor = true;
					nextColorIdx = (nextColorIdx + 1) % colorSet.Length;
					nextColor = colorSet[nextColorIdx];
				}
				else
					seglenOffset++;
			}
		}

		UpdateVacancy(board);
		lastHoleCnt = 0;

		for (var x = 0; x < SX; ++x)
		{
			for (var y = 0; y < SY; ++y)
			{
				int k = x * SY + y;
				if (board[k] == 0)
				{
					lastHoleCnt++;

					if (!perfect)
						board[k] = FindDisconnColor(x, y, colorSet);
				}
			}
		}

		return board;
	}
}
