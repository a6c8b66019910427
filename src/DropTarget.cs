/*
 * Passes a card dropped here to MainGameController according to m_TargetType, the same way for EZ
 * drop-success events and for HandleDrop calls from CardDragController's mouse release. Type 1
 * asks ProcessMoveCard, and on acceptance marks the drop handled and calls MoveObjectToCenter with
 * DropTargetIndex. Type 0 hands the card to HandlePutCard, and any other type does nothing.
 */
using UnityEngine;

public class DropTarget : MonoBehaviour {
	public int 	DropTargetIndex = 0;
	public MainGameController m_MainGameController;
    public int m_TargetType = 0;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// '物件被拖曳到目標'事件處理
	private void OnEZDragDrop(EZDragDropParams parms)
	{
		if (parms.evt == EZDragDropEvent.DROP_SUCCEEDED)//被拖曳到目標
		{
            if (m_TargetType == 1)
            {
                // Get Card
                // Input Success?
                if(m_MainGameController.ProcessMoveCard(parms.dragObj.gameObject, DropTargetIndex))
                {
                    parms.dragObj.DropHandled = true;
					m_MainGameController.MoveObjectToCenter(parms.dragObj.gameObject,DropTargetIndex);
                }
			}
            else if (m_TargetType == 0)
            {
                m_MainGameController.HandlePutCard(parms.dragObj, DropTargetIndex);
            }
		}
	}

	// UIButton press cancel through here.
    public void HandleDrop(UIButton dragObject)
    {
        // For type 0, DropHandled is not set here, so after CardDragController clears it the card
        // is returned unless the flag gets set during HandlePutCard.
        if (m_TargetType == 1)
        {
			
            // Get Card
            // Input Success?
            if(m_MainGameController.ProcessMoveCard(dragObject.gameObject, DropTargetIndex))
            {
                dragObject.DropHandled = true;
				m_MainGameController.MoveObjectToCenter(dragObject.gameObject,DropTargetIndex);
                
            }
		}
        else if (m_TargetType == 0)
        {
            m_MainGameController.HandlePutCard(dragObject, DropTargetIndex);
        }
    }
}
