/*
 * Holds a map node's game ID, node index, visit flag and neighbour links, each with a show mode,
 * and passes taps to the owning MissionPanel: tapping a different node selects it, and tapping the
 * already selected node starts the move.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameNode : MonoBehaviour {
	uint							m_GameID;
	uint							m_NodeIndex;
	
	[HideInInspector]public GamePanelManagerBase	m_MissionPanel;

	[HideInInspector]public bool						m_Visited		= false;
	[HideInInspector]public GameNode					m_GoTo			= null;
	[HideInInspector]public Dictionary<GameNode, UIPanelManager.SHOW_MODE> m_NeighborNodeList	= new Dictionary<GameNode, UIPanelManager.SHOW_MODE>();
	
	public uint GetGameID () {
		return m_GameID;
	}
	
	public void SetGameID (uint GameID) {
		m_GameID	= GameID;
	}
	
	public uint GetNodeIndex () {
		return m_NodeIndex;
	}
	
	public void SetNodeIndex (uint NodeIndex) {
		m_NodeIndex	= NodeIndex;
	}
	
	public void OnPressNode () {
		if(m_MissionPanel != null) {
			// Path finding from the current node to this one runs on every tap, and its result is
			// passed to either branch.
			bool tMove = (m_MissionPanel as MissionPanel).PathFinding(Global.g_NodeIndex, m_NodeIndex);
			if(m_NodeIndex != Global.g_SelectedNodeIndex) {
				Global.g_SelectedNodeIndex	= m_NodeIndex;
				(m_MissionPanel as MissionPanel).RefreshSelectedRing(tMove);
			} else if (tMove) {
				(m_MissionPanel as MissionPanel).StartMoveAnimation();
			}
		}
	}
}
