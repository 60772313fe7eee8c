/// <summary>
/// One empty cell of the board.
/// </summary>
public class Space2048 {
	
	public int x;
	public int y;
	
	public Space2048(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
