/*
 * Darkens every cell of a 5x5 card grid except one line (a row, a column or either diagonal) and
 * plays an animated light on that line. Init must run first to cache the grid's corner and cell
 * size. SetMask(y, x) picks the line and light spot for a cell, and RemoveMask hides everything.
 */
using UnityEngine;

public class PlayCardMask : MonoBehaviour
{
	public SimpleSprite[] m_MaskRow;
	public SimpleSprite[] m_MaskColumn;

	public Animation m_Light;

	//Sprite.Pivot topLeft 아니라 center임.
	private Vector3 m_TopLeftCorner;

	private float m_MaskWidth;
	private float m_MaskHeight;

	private Vector2 m_LightOffset = new Vector2(44, -46);
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void Init()
	{
		// All later positions are derived from column mask 0's position and width and row mask 0's
		// height.
		m_TopLeftCorner = m_MaskColumn[0].transform.position;
		m_MaskWidth = m_MaskColumn[0].width;
		m_MaskHeight = m_MaskRow[0].height;
	}

	public void RemoveMask()
	{
		for(int i=0; i<5; i++)
		{
			m_MaskRow[i].gameObject.active = false;
			m_MaskColumn[i].gameObject.active = false;
		}

		m_Light.gameObject.active = false;
	}

	public void SetMask(int y, int x)
	{
		// The tests run in order, so the centre and corners fall into a diagonal case first. A
		// cell that is on neither diagonal nor any edge matches nothing and leaves the mask
		// unchanged. For example, (0,0) keeps the main diagonal with the light at (4,4), and (1,4)
		// keeps row 1 with the light at (1,0).
		if(y == x)
		{
			//오른쪽 아래
			SetMask(FieldPlace.RightBottom);
			SetLight(4-y, 4-x);
		}
		else if(y+x == 4)
		{
			//오른쪽 위
			SetMask(FieldPlace.RightTop);
			SetLight(4-y, 4-x);
		}
		else if(x == 0 || x == 4)
		{
			//세로
			SetMask((FieldPlace)((int)FieldPlace.Row0 + y));
			SetLight(y, 4-x);
		}
		else if(y == 0 || y == 4)
		{
			//가로
			SetMask((FieldPlace)((int)FieldPlace.Column0 + x));
			SetLight(4-y, x);
		}
	}

	public void SetMask(FieldPlace Place)
	{
		switch(Place)
		{
		case FieldPlace.RightBottom:
			// Row mask i covers columns i+1..4 of row i, and column mask i covers rows i+1..4 of
			// column i. Together they hide every cell off the main diagonal. For example, i=0
			// starts one cell from the corner and spans four cells, while i=3 spans one.
			for(int i=0; i<4; i++)
			{
				m_MaskColumn[i].gameObject.active = true;
				m_MaskColumn[i].transform.position = new Vector3(m_MaskColumn[i].transform.position.x, m_TopLeftCorner.y - (m_MaskHeight * (i+1)),
					m_MaskColumn[i].transform.position.z);
				m_MaskColumn[i].Setup(m_MaskWidth, m_MaskHeight * (4-i), new Vector2(0, 2), new Vector2(3, 3));

				m_MaskRow[i].gameObject.active = true;
				m_MaskRow[i].transform.position = new Vector3(m_TopLeftCorner.x + (m_MaskWidth * (i+1)), m_MaskRow[i].transform.position.y,
					m_MaskRow[i].transform.position.z);
				m_MaskRow[i].Setup(m_MaskWidth * (4-i), m_MaskHeight, new Vector2(0, 2), new Vector2(3, 3));
			}

			m_MaskRow[4].gameObject.active = false;
			m_MaskColumn[4].gameObject.active = false;
			break;
		case FieldPlace.RightTop:
			// Column mask i covers rows 0..3-i, and row mask i+1 covers columns 4-i..4. Together
			// they hide every cell whose row plus column is not 4, so row 0 needs no mask.
			for(int i=0; i<4; i++)
			{
				m_MaskColumn[i].gameObject.active = true;
				m_MaskColumn[i].transform.position = new Vector3(m_MaskColumn[i].transform.position.x, m_TopLeftCorner.y,
					m_MaskColumn[i].transform.position.z);
				m_MaskColumn[i].Setup(m_MaskWidth, m_MaskHeight * (4-i), new Vector2(0, 2), new Vector2(3, 3));

				m_MaskRow[i+1].gameObject.active = true;
				m_MaskRow[i+1].transform.position = new Vector3(m_TopLeftCorner.x + (m_MaskWidth * (4-i)), m_MaskRow[i+1].transform.position.y,
					m_MaskRow[i+1].transform.position.z);
				m_MaskRow[i+1].Setup(m_MaskWidth * (i+1), m_MaskHeight, new Vector2(0, 2), new Vector2(3, 3));
			}

			m_MaskRow[0].gameObject.active = false;
			m_MaskColumn[4].gameObject.active = false;
			break;
		case FieldPlace.Column0:
		case FieldPlace.Column1:
		case FieldPlace.Column2:
		case FieldPlace.Column3:
		case FieldPlace.Column4:
			// Every column except the chosen one spans all five cells, and all row masks are
			// hidden.
			for(int i=0; i<5; i++)
			{
				// Row0 must have the value 0 for the row case below.
				if(i == (int)Place - (int)FieldPlace.Column0)
				{
					m_MaskColumn[i].gameObject.active = false;
				}
				else //세로
				{
					m_MaskColumn[i].gameObject.active = true;
					m_MaskColumn[i].transform.position = new Vector3(m_MaskColumn[i].transform.position.x, m_TopLeftCorner.y,
						m_MaskColumn[i].transform.position.z);
					m_MaskColumn[i].Setup(m_MaskWidth, m_MaskHeight * 5, new Vector2(0, 2), new Vector2(3, 3));
				}

				m_MaskRow[i].gameObject.active = false;
			}
			break;
		case FieldPlace.Row0:
		case FieldPlace.Row1:
		case FieldPlace.Row2:
		case FieldPlace.Row3:
		case FieldPlace.Row4:
			// Every row except the chosen one spans all five cells, and all column masks are
			// hidden.
			for(int i=0; i<5; i++)
			{
				m_MaskColumn[i].gameObject.active = false;
				if(i == (int)Place)
				{
					m_MaskRow[i].gameObject.active = false;
				}
				else //가로
				{
					m_MaskRow[i].gameObject.active = true;
					m_MaskRow[i].transform.position = new Vector3(m_TopLeftCorner.x,
						m_MaskRow[i].transform.position.y, m_MaskRow[i].transform.position.z);
					m_MaskRow[i].Setup(m_MaskWidth * 5, m_MaskHeight, new Vector2(0, 2), new Vector2(3, 3));
				}
			}
			break;
		}
	}

	public void SetLight(int y, int x)
	{
		m_Light.gameObject.active = true;
		// y counts cells down and x counts cells right from the cached corner. For example, (1, 0)
		// places the light one cell height below the corner, then shifts it by m_LightOffset.
		m_Light.transform.position = new Vector3(m_TopLeftCorner.x + m_MaskWidth * x + m_LightOffset.x, m_TopLeftCorner.y - m_MaskHeight * y + m_LightOffset.y
			, m_Light.transform.position.z);
		m_Light.Play();
	}
}
