using UnityEngine;

/// <summary>
/// One tile of the board: its merge count, where 0 is the lowest tile, its cell and the object
/// that shows it.
/// </summary>
public class Element2048 {
	
	public int mergeTime;
	public GameObject currObj;
	
	int x;
	int y;
	
	public Element2048(int x, int y, int mergeTime)
	{
		this.x = x;
		this.y = y;
		this.mergeTime = mergeTime;
		
		currObj = Object.Instantiate(Game2048.instance.GetTemplate(mergeTime)) as GameObject;
		currObj.SetActive(true);
		currObj.transform.parent = Game2048.instance.gameObject.transform;
		
		Vector3 pos;
		Game2048.instance.CalcCurrPosition(x, y, out pos);
		currObj.transform.localPosition = pos;
		currObj.transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// The tile now stands on cell x, y, and its object slides there. A tile merged away is
	/// deleted on arrival.
	/// </summary>
	public void Go(int x, int y, bool delete)
	{
		this.x = x;
		this.y = y;
		
		Vector3 pos;
		Game2048.instance.CalcCurrPosition(x, y, out pos);
		Game2048.instance.MoveElement(currObj, pos, delete, this);
	}
	
	/// <summary>
	/// Raises the merge count. After the slide time the object gives way to a copy of the next
	/// tile's template. The cell's position is used, as the object may still be sliding into it.
	/// </summary>
	public void Merge()
	{
		mergeTime++;
		
		Vector3 pos;
		Game2048.instance.CalcCurrPosition(x, y, out pos);
		Game2048.instance.MoveElement(currObj, pos, true, this, Game2048.instance.GetTemplate(mergeTime));
	}
	
	public void Delete()
	{
		Object.Destroy(currObj);
	}
}
