/*
 * Lets the player drag draggable cards with the pointer. A press picks a card up, drag events keep
 * it under the pointer while OverMark marks the drop target found by a forward raycast, and a left
 * mouse-up in OnGUI drops it on that target or returns it. Only one card is carried at a time,
 * held in the paired m_DraggingCard and m_DraggingButton fields, which are set together on pick-up
 * and cleared together on drop or cancel. Reset must run before dragging so the screen ratios are
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardDragController : MonoBehaviour {
	public GameObject OverMark;

	private CardGenerator m_DraggingCard;
	private UIButton m_DraggingButton;

	/// <summary>
	/// These convert screen pixels to a 960 by 640 layout and are set by Reset. On a 480-wide
	/// screen the width ratio is 2, so a pointer x of 240 places the card at 480.
	/// </summary>
	private float m_WidthRatio, m_HeightRatio;

	public AudioSource m_SoundDropCard;
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Reset()
	{
		OverMark.active = false;
		m_WidthRatio = 960.0f/ Screen.width;
		m_HeightRatio = 640.0f / Screen.height;
	}

	public void SetDelegates(List<GameObject> CardList)
	{
		for (int i = 0; i < CardList.Count; i++)
		{
			// Only cards passed in here get MouseDelegate, so only they can be picked up.
			CardList[i].GetComponent<UIButton>().AddInputDelegate(MouseDelegate);
		}
	}

	private void MouseDelegate(ref POINTER_INFO ptr)
	{
		// Cards whose IsDraggable is false ignore every pointer event here.
		if( ptr.targetObj.gameObject.GetComponent<CardGenerator>().IsDraggable == true)
		{
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			{
				// A press with no card held starts a drag, while a press on any draggable card
				// during a drag cancels it instead.
				if (m_DraggingCard == null && m_DraggingButton == null)
				{
					m_DraggingCard = ptr.targetObj.gameObject.GetComponent<CardGenerator>();
					m_DraggingCard.StartDragPosition = ptr.targetObj.transform.position;
					m_DraggingButton = (UIButton)ptr.targetObj;
					// Pointer y counts up from the screen bottom, so -640 + y * ratio runs from
					// -640 at the bottom to 0 at the top.
					ptr.targetObj.transform.position = new Vector3(Input.mousePosition.x * m_WidthRatio,-640 + Input.mousePosition.y * m_HeightRatio,-300.0f);
					m_DraggingCard.MoveCardToFront();

					Global.g_MainGameController.CardIsDragged(m_DraggingCard.gameObject);

					// Draw OverMark
					RaycastHit hit;
					Physics.Raycast(m_DraggingButton.transform.position, Vector3.forward * 2000, out hit,2000,(int)m_DraggingButton.DropMask);//2000前後並非聯集(Red & Green DropMask)
					DropTarget _targetObj = null;
					Collider collider  = hit.collider;
					if (collider != null)
					{
						_targetObj = collider.GetComponent<DropTarget>();
					}
					
					if (_targetObj != null)
					{
						// Green Flag
						if(_targetObj.m_TargetType != 2)
						{
							// The mark sits 50 units above the centre of the target's collider,
							// which is cast to BoxCollider; targets of type 2 get no mark.
							OverMark.transform.position = collider.transform.position + ((BoxCollider)collider).center + Vector3.up * 50.0f;
							OverMark.active = true;
                            Global.g_SoundClick3.Play();
						}
						else
						{
							OverMark.active = false;
						}
					}
					else
					{
						OverMark.active = false;
					}
				}
				else	// m_DraggingCard and m_DraggingButton is not Null => Press Cancel
				{
					// Back To Original Pos
					Global.g_MainGameController.CardCancelFinish(m_DraggingButton.gameObject);
					DoCancelDrag(m_DraggingButton, m_DraggingCard);
					m_DraggingCard = null;
					m_DraggingButton = null;
				}
			}
			// 	Set The OverMark Position
			else if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
			{
				// The ray starts from the card's position before it is moved below, so the mark
				// follows where the card was at the previous event.
				if (m_DraggingCard != null  && m_DraggingButton != null)
				{
					// Get The Position On The Raycast First.
					
					// Draw OverMark
					RaycastHit hit;
					Physics.Raycast(m_DraggingButton.transform.position, Vector3.forward * 2000, out hit,2000,(int)m_DraggingButton.DropMask);//2000前後並非聯集(Red & Green DropMask)
					DropTarget _targetObj = null;
					Collider collider  = hit.collider;
					if (collider != null)
					{
						_targetObj = collider.GetComponent<DropTarget>();
					}
                    
					if (_targetObj != null)
					{
						// Green Flag
						if(_targetObj.m_TargetType != 2)
						{
                            OverMark.transform.position = collider.transform.position + ((BoxCollider)collider).center + Vector3.up * 50.0f;
							OverMark.active = true;

						}
						else
						{
							OverMark.active = false;
						}
					}
					else
					{
						OverMark.active = false;
					}
					
					ptr.targetObj.transform.position = new Vector3(Input.mousePosition.x * m_WidthRatio,-640 + Input.mousePosition.y * m_HeightRatio,-300.0f);
					m_DraggingCard.MoveCardToFront();
					
				}
			}
		}
	}

	private void DoCancelDrag(UIButton DraggingButton, CardGenerator DraggingCard)
	{
		DraggingButton.GetComponent<CardGenerator>().MoveCardToBack();

		// The card drops to low draw layers and is tweened to the position saved at pick-up, using
		// the button's own easing and duration.
		AnimatePosition.Do( DraggingButton.gameObject, EZAnimation.ANIM_MODE.To,
		                   DraggingCard.StartDragPosition, EZAnimation.GetInterpolator(DraggingButton.CancelDragEasing),
		                   DraggingButton.CancelDragDuration, 0f, null, null);
	}

	private void OnGUI()
	{
		if (m_DraggingCard != null && m_DraggingButton != null)
        {
			Event e = Event.current;
			// Only a left-button mouse-up ends the drag.
			if (e.button == 0 && e.type == EventType.MouseUp)
			{
				OverMark.active = false;

				RaycastHit hit;
				Physics.Raycast(m_DraggingButton.transform.position, Vector3.forward * 2000, out hit,2000,(int)m_DraggingButton.DropMask);//2000前後並非聯集(Red & Green DropMask)
				DropTarget _targetObj = null;
				Collider collider  = hit.collider;
				if (collider != null)
				{
					_targetObj = collider.GetComponent<DropTarget>();
				}
				
				if (_targetObj != null)
				{
					// DropHandled is cleared first so that only this target's HandleDrop can mark
					// the drop as taken; if it stays false, the card is returned.
					m_DraggingButton.DropHandled = false;
					_targetObj.HandleDrop(m_DraggingButton);
					// If the thing was dropped on a target, but the target decided not to handle it...
					if (!m_DraggingButton.DropHandled)
					{
						Global.g_MainGameController.CardCancelFinish(m_DraggingButton.gameObject);
						DoCancelDrag(m_DraggingButton, m_DraggingCard);
					}
					m_SoundDropCard.Play();
					m_DraggingCard = null;
					m_DraggingButton = null;
				}
                else
                {
                    // With no target under the card, it is returned only when CardDropEmpty
                    // reports true and otherwise stays where released; in both cases the held card
                    // is forgotten.
                    if (Global.g_MainGameController.CardDropEmpty(m_DraggingButton))
                    {
                        Global.g_MainGameController.CardCancelFinish(m_DraggingButton.gameObject);
                        DoCancelDrag(m_DraggingButton, m_DraggingCard);
                        m_SoundDropCard.Play();
                    }

                    m_DraggingCard = null;
                    m_DraggingButton = null;
                }
			}

                
        }
    }
}
