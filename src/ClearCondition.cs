/// <summary>
/// Base for clear rules tested against ClearInfo; Complete sets Completed, and nothing here clears
/// it.
/// </summary>
public abstract class ClearCondition
{
	public bool Completed
	{
		get;
		private set;
	}
	protected ClearCondition()
	{
	}
	public void Complete()
	{
		this.Completed = true;
	}
	public abstract bool IsClear(ClearInfo clearInfo);
}
