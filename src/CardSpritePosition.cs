/*
 * SpritePosition packs an integer rectangle; CardSpritePosition holds 31 of them and fills only
 * entries 0 and 27 when its private Init runs.
 */
using UnityEngine;

public struct SpritePosition 
{
	public int x;
	public int y;
	public int width;
	public int height;
	
	public SpritePosition(int x, int y, int width , int height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}
};

public class CardSpritePosition {

	private SpritePosition[] m_SpriteObjects;


	public CardSpritePosition()
	{
	}

	private void Init()
	{
		m_SpriteObjects = new SpritePosition[31];
		m_SpriteObjects[0] = new SpritePosition(415,93,20,20);

		m_SpriteObjects[27] = new SpritePosition(310,1,102,152);
	}
}
