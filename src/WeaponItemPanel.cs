using UnityEngine;

/// <summary>
/// One row of the shop's item list (the prefab ShopPanel.ShopItemPrefab). ShopPanel fills it in
/// and keeps its table index in TacticIndex for every tab, not only tactics; the row's button calls
/// ItemClicked, which hands the row's own object back to the shop.
/// </summary>
public class WeaponItemPanel : MonoBehaviour
{
	public ShopPanel		MyShopPanel;
	public int				TacticIndex;
	public SpriteText		ItemName;
	public SpriteText		ItemCost;
	public SpriteText		ItemCostSuffix;
	// Marks shown or hidden by colour (visible or transparent), never by activity.
	public SpriteRoot		ItemSelected;
	public SpriteRoot		ItemEquipped;
	
	public void ItemClicked()
	{
		// The shop matches the object against its list rows, so it must be the row's root.
		MyShopPanel.ListItemClicked(gameObject);
	}
}
