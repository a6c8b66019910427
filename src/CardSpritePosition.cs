using UnityEngine;

public struct SpritePosition 
{
	public int x;
	public int y;
	public int width;
	public int height;
	
	public SpritePosition(int x1, int y1, int w1 , int h1)
	{
		this.x = x1;
		this.y = y1;
		this.width = w1;
		this.height = h1;
	}
};

public class CardSpritePosition {

	private SpritePosition[] m_SpriteObjects;


	public CardSpritePosition()
	{
	}

	private void Init()
	{
		// Only entries 0 and 27 of the 31 are filled; the rest keep zero values.
		m_SpriteObjects = new SpritePosition[31];
		m_SpriteObjects[0] = new SpritePosition(415,93,20,20);

		m_SpriteObjects[27] = new SpritePosition(310,1,102,152);
	}
}
