using UnityEngine;

/// <summary>
/// The map and mission tutorial pages (Global.IsTutorialNormal false): the same page and queue
/// as TutorialNormalPanel, in the prefab Prefabs/TutorialOther.
/// </summary>
public class TutorialOtherPanel : TutorialNormalPanel
{
}
