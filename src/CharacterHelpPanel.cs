using UnityEngine;

/// <summary>
/// The page explaining the character info screen (Prefabs/CharacterInfoHelp). CharacterInfoPanel
/// creates it on the first help press and then toggles it with BringInForward and DismissForward,
/// keeping its own mask in step; the dismiss transition hides the page when it ends.
/// </summary>
public class CharacterHelpPanel : GamePanelManagerBase
{
}
