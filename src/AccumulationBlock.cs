/*
 * A clear condition met once at least Count blocks of one colour have been crushed, read from
 * ClearInfo's per-colour running total.
 */
using PriveLio.Diagnostics;
public class AccumulationBlock : ClearCondition
{
	public BlockControl.BLOCK_COLOR Color
	{
		get;
		private set;
	}
	public int Count
	{
		get;
		private set;
	}
	public AccumulationBlock(BlockControl.BLOCK_COLOR _color, int _count)
	{
		Debugger.Assert(true, "AccumulationBlock : color is null");
		this.Color = _color;
		this.Count = _count;
	}
	public override bool IsClear(ClearInfo clearInfo)
	{
		Debugger.Assert(clearInfo != null, "AccumulationBlock.IsClear : clearInfo is null");
		// Because this is >=, crushing more than Count still clears; ClearInfo reports 0 for NONE,
		// so that colour clears only when Count is 0 or less.
		return clearInfo.GetTotalCrushBlock(this.Color) >= this.Count;
	}
	public override string ToString()
	{
		return string.Format("AccumulationBlock Color-{0} Count-{1}", this.Color, this.Count);
	}
}
