/// <summary>
/// Accumulates a play's crush results for clear conditions. Update records the latest score, colour
/// and count, and adds the count to that colour's running total, which GetTotalCrushBlock reads
/// back. Score is replaced rather than added, so callers pass the running score. Any other colour,
/// NONE included, still updates the last-crush fields but adds to no total and reads back as 0.
/// Reset zeroes everything and sets the last colour to NONE. For example, Update(100, RED, 3) then
/// Update(250, RED, 4) leaves Score at 250 and the red total at 7.
/// </summary>
public class ClearInfo
{
	private int totalCrushBlockRed;
	private int totalCrushBlockBlue;
	private int totalCrushBlockYellow;
	private int totalCrushBlockPurple;
	private int totalCrushBlockGreen;
	public int Score
	{
		get;
		private set;
	}
	public BlockControl.BLOCK_COLOR LastCrushBlockColor
	{
		get;
		private set;
	}
	public int LastCrushBlockCount
	{
		get;
		private set;
	}
	public void Reset()
	{
		this.Score = 0;
		this.LastCrushBlockColor = BlockControl.BLOCK_COLOR.NONE;
		this.LastCrushBlockCount = 0;
		this.totalCrushBlockRed = 0;
		this.totalCrushBlockBlue = 0;
		this.totalCrushBlockYellow = 0;
		this.totalCrushBlockPurple = 0;
		this.totalCrushBlockGreen = 0;
	}
	public void Update(int score, BlockControl.BLOCK_COLOR blockColor, int blockCount)
	{
		this.Score = score;
		this.LastCrushBlockColor = blockColor;
		this.LastCrushBlockCount = blockCount;
		switch (blockColor)
		{
		case BlockControl.BLOCK_COLOR.RED:
			this.totalCrushBlockRed += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.BLUE:
			this.totalCrushBlockBlue += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.YELLOW:
			this.totalCrushBlockYellow += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.PURPLE:
			this.totalCrushBlockPurple += blockCount;
			break;
		case BlockControl.BLOCK_COLOR.GREEN:
			this.totalCrushBlockGreen += blockCount;
			break;
		}
	}
	public int GetTotalCrushBlock(BlockControl.BLOCK_COLOR blockColor)
	{
		switch (blockColor)
		{
		case BlockControl.BLOCK_COLOR.RED:
			return this.totalCrushBlockRed;
		case BlockControl.BLOCK_COLOR.BLUE:
			return this.totalCrushBlockBlue;
		case BlockControl.BLOCK_COLOR.YELLOW:
			return this.totalCrushBlockYellow;
		case BlockControl.BLOCK_COLOR.PURPLE:
			return this.totalCrushBlockPurple;
		case BlockControl.BLOCK_COLOR.GREEN:
			return this.totalCrushBlockGreen;
		default:
			return 0;
		}
	}
	public override string ToString()
	{
		return string.Format("Score : {0}, LastBlockColor : {1}, LastBlockCount : {2}, TotalBlock : R-{3} B-{4} Y-{5} P-{6} G-{7}", new object[]
		{
			this.Score,
			this.LastCrushBlockColor,
			this.LastCrushBlockCount,
			this.totalCrushBlockRed,
			this.totalCrushBlockBlue,
			this.totalCrushBlockYellow,
			this.totalCrushBlockPurple,
			this.totalCrushBlockGreen
		});
	}
}
