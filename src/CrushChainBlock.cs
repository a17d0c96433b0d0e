/*
 * A goal met when the last crushed group has this colour and at least Count blocks; for example,
 * with Count 5, a crush of six red blocks clears a red goal.
 */
using PriveLio.Diagnostics;
public class CrushChainBlock : ClearCondition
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
	public CrushChainBlock(BlockControl.BLOCK_COLOR _color, int _count)
	{
		Debugger.Assert(true, "CrushChainBlock : color is null");
		this.Color = _color;
		this.Count = _count;
	}
	public override bool IsClear(ClearInfo clearInfo)
	{
		Debugger.Assert(clearInfo != null, "CrushChainBlock.IsClear : clearInfo is null");
		return clearInfo.LastCrushBlockColor == this.Color && clearInfo.LastCrushBlockCount >= this.Count;
	}
	public override string ToString()
	{
		return string.Format("CrushChainBlock Color-{0} Count-{1}", this.Color, this.Count);
	}
}
