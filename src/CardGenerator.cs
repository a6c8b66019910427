/*
 * Draws one card face from a byte value by choosing atlas cells for shared sprites: two rank
 * sprites, a suit sprite and a head sprite whose visibility depends on the value, plus a back
 * sprite that this code never hides. Init registers all five sprites with a SpriteManager, and
 * GenerateCard picks their cells. The draw-layer methods lift or lower the card as a unit while
 * CardDragController moves it. StartDragPosition is written at pick-up and read when a drag is
 * cancelled.
 */
using UnityEngine;

public class CardGenerator : MonoBehaviour {

	public SimpleSprite[] m_Rank;
	public SimpleSprite m_Suit;
	public SimpleSprite m_JQKHead;
	public SimpleSprite m_Back;

	/// <summary>
	/// Holds the last value passed to GenerateCard.
	/// </summary>
	public byte cardNumber = 0;
	public bool IsDraggable = false;
	public Vector3 StartDragPosition = Vector3.zero;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Each sprite is flagged Managed before it is added, so all five are drawn by the one shared
	/// manager.
	/// </summary>
	public void Init(SpriteManager CardSpriteManager)
	{
		m_Rank[0].Managed = true;
		m_Rank[1].Managed = true;
		m_Suit.Managed = true;
		m_JQKHead.Managed = true;
		m_Back.Managed = true;

		CardSpriteManager.AddSprite(m_Rank[0]);
		CardSpriteManager.AddSprite(m_Rank[1]);
		CardSpriteManager.AddSprite(m_Suit);
		CardSpriteManager.AddSprite(m_JQKHead);
		CardSpriteManager.AddSprite(m_Back);
	}

	public void GenerateCard(byte CardValue)
	{
		cardNumber = CardValue;
		// Values 0 to 53 draw a face; 54 and above hide the rank, suit and head, leaving only the
		// back.
		if ( CardValue < 54 )
		{
			foreach (SimpleSprite RankSprite in m_Rank)
			{
				// Sprites are reactivated first because an earlier card may have hidden them.
				if (RankSprite.gameObject.active == false)
				{
					RankSprite.gameObject.SetActiveRecursively(true);
				}
				
				// CardValue / 13 is integer division, so the group is already whole before
				// RoundToInt. Groups 1 and 3 use row 116, groups 0 and 2 use row 144, and group 4
				// (values 52 and 53) hides both rank sprites. The column comes from CardValue %
				// 13: remainder 0 is at x 60, each step adds 26 up to 320 for remainder 10,
				// remainder 11 is at 8 and remainder 12 at 34. For example, value 14 is group 1,
				// remainder 1, cell (86, 116); both rank sprites get the same cell.
				if(Mathf.RoundToInt(CardValue/13) == 1 || Mathf.RoundToInt(CardValue/13) == 3)
				{
					if(CardValue%13 == 12)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(34,116));
					}
					else if(CardValue%13 == 0)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(60,116));
					}
					else if(CardValue%13 == 1)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(86,116));
					}
					else if(CardValue%13 == 2)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(112,116));
					}
					else if(CardValue%13 == 3)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(138,116));
					}
					else if(CardValue%13 == 4)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(164,116));
					}
					else if(CardValue%13 == 5)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(190,116));
					}
					else if(CardValue%13 == 6)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(216,116));
					}
					else if(CardValue%13 == 7)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(242,116));
					}
					else if(CardValue%13 == 8)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(268,116));
					}
					else if(CardValue%13 == 9)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(294,116));
					}
					else if(CardValue%13 == 10)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(320,116));
					}
					else if(CardValue%13 == 11)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(8,116));
					}
				}
				else if(Mathf.RoundToInt(CardValue/13) == 0 || Mathf.RoundToInt(CardValue/13) == 2)
				{
					if(CardValue%13 == 12)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(34,144));
					}
					else if(CardValue%13 == 0)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(60,144));
					}
					else if(CardValue%13 == 1)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(86,144));
					}
					else if(CardValue%13 == 2)
					{
						RankSprite.SetLowerLeftPixel(new Vector2(112,144));
					}
					else if(CardValue%13 == 3)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(138,144));
					}
					else if(CardValue%13 == 4)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(164,144));
					}
					else if(CardValue%13 == 5)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(190,144));
					}
					else if(CardValue%13 == 6)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(216,144));
					}
					else if(CardValue%13 == 7)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(242,144));
					}
					else if(CardValue%13 == 8)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(268,144));
					}
					else if(CardValue%13 == 9)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(294,144));
					}
					else if(CardValue%13 == 10)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(320,144));
					}
					else if(CardValue%13 == 11)
					{	
						RankSprite.SetLowerLeftPixel(new Vector2(8,144));
					}
				}
				else
				{
					RankSprite.gameObject.SetActiveRecursively(false);
				}
				
			}

			if (m_Suit.gameObject.active == false)
			{
				m_Suit.gameObject.SetActiveRecursively(true);
			}
			
			// The suit cell depends only on the group, all on row 88: group 4 at x 84, 3 at 166, 2
			// at 248, 1 at 329 and 0 at 412. For example, value 30 is group 2 and uses (248, 88).
			if(Mathf.RoundToInt(CardValue/13) == 4)
			{
				m_Suit.SetLowerLeftPixel(new Vector2(84,88));
			}
			else if(Mathf.RoundToInt(CardValue/13) == 3)
			{
				m_Suit.SetLowerLeftPixel(new Vector2(166,88));
			}
			else if(Mathf.RoundToInt(CardValue/13) == 2)
			{
				m_Suit.SetLowerLeftPixel(new Vector2(248,88));
			}
			else if(Mathf.RoundToInt(CardValue/13) == 1)
			{
				m_Suit.SetLowerLeftPixel(new Vector2(329,88));
			}
			else if(Mathf.RoundToInt(CardValue/13) == 0)
			{
				m_Suit.SetLowerLeftPixel(new Vector2(412,88));
			}
			else
			{
				Debug.Log("Card Suit Bug!!");
			}


			if (m_JQKHead.gameObject.active == false)
			{
				m_JQKHead.gameObject.SetActiveRecursively(true);
			}
			
			// The head is shown only for remainders 8, 9 and 10; value 21 (remainder 8) uses (248,
			// 243), and every other value, including 52 and 53, hides it.
			if(CardValue%13 == 8)
			{	
				m_JQKHead.SetLowerLeftPixel(new Vector2(248,243));
			}
			else if(CardValue%13 == 9)
			{	
				m_JQKHead.SetLowerLeftPixel(new Vector2(84,243));
			}
			else if(CardValue%13 == 10)
			{	
				m_JQKHead.SetLowerLeftPixel(new Vector2(166,243));
			}
			else
			{
				m_JQKHead.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			foreach (SimpleSprite RankSprite in m_Rank)
			{
				RankSprite.gameObject.SetActiveRecursively(false);
			}
			
			m_Suit.gameObject.SetActiveRecursively(false);
			m_JQKHead.gameObject.SetActiveRecursively(false);
		}
	}

	public void SetCardWidthHeight(float Width, float Height)
	{
		// Factors come from the suit's current size, so a suit width of 20 with Width 40 gives 2
		// and doubles suit and rank widths. A repeat call with the same size gives 1. The head and
		// back are not resized.
		float _scaleWidth = Width / m_Suit.width;
		float _scaleHeight = Height / m_Suit.height;
		
		// Set Suit Scale
		m_Suit.width *= _scaleWidth;
		m_Suit.height *= _scaleHeight;
		
		// Set Rank Scale
		foreach (SimpleSprite RankSprite in m_Rank)
		{
			RankSprite.width *= _scaleWidth;
			RankSprite.height *= _scaleHeight;
			// Each rank sprite takes the suit's x and y but keeps its own z.
			RankSprite.transform.position = new Vector3(m_Suit.transform.position.x, m_Suit.transform.position.y, RankSprite.transform.position.z);
		}
    }
	
	private void OnEZDragDrop(EZDragDropParams parms)
	{
		// A failed EZ drag-drop is reported to the game controller with this card's object.
		if (parms.evt == EZDragDropEvent.DROP_FAILED)
		{
			Global.g_MainGameController.CardCancelFinish(base.gameObject);
		}
	}

	public void MoveCardToFront()
	{
		// Layers rise by 10 while keeping rank above head above suit and back, and inactive rank
		// or head sprites keep their layer; MoveCardToBack mirrors this with 2, 1 and 0.
		if(m_Rank[0].gameObject.active)
			m_Rank[0].SetDrawLayer(12);
		if(m_Rank[1].gameObject.active)
			m_Rank[1].SetDrawLayer(12);
		m_Suit.SetDrawLayer(10);
		if(m_JQKHead.gameObject.active)
			m_JQKHead.SetDrawLayer(11);
		m_Back.SetDrawLayer(10);
	}

	public void MoveCardToBack()
	{
		if(m_Rank[0].gameObject.active)
			m_Rank[0].SetDrawLayer(2);
		if(m_Rank[1].gameObject.active)
			m_Rank[1].SetDrawLayer(2);
		m_Suit.SetDrawLayer(0);
		if(m_JQKHead.gameObject.active)
			m_JQKHead.SetDrawLayer(1);
		m_Back.SetDrawLayer(0);
	}
}
