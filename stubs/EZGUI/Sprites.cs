// Stand-in for EZ GUI / SpriteManager 2 sprites and lists: SpriteRoot (size, UV pixels, colour,
// Hide), SimpleSprite, PackedSprite (PlayAnim), SpriteText (Text, colour), SpriteManager
// (AddSprite) and UIScrollList. Nothing is drawn; they keep state for the scripts and the host.
using System.Collections.Generic;
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public float width, height;
	public Vector2 lowerLeftPixel, pixelDimensions;
	public Color color = Color.white;
	public bool Managed;
	bool m_Hidden;

	public void Setup(float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions)
	{
		width = w; height = h; lowerLeftPixel = lowerleftPixel; pixelDimensions = pixeldimensions;
	}
	public void SetLowerLeftPixel(Vector2 lowerleftPixel) { lowerLeftPixel = lowerleftPixel; }
	public void SetDrawLayer(int layer) { }
	public void SetColor(Color c) { color = c; }
	public void Hide(bool tf) { m_Hidden = tf; }
	public bool IsHidden() { return m_Hidden; }
}

public class SimpleSprite : SpriteRoot
{
}

public class PackedSprite : SpriteRoot
{
	public void PlayAnim(int index) { }
}

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public void SetColor(Color c) { color = c; }
}

public class SpriteManager : MonoBehaviour
{
	readonly List<SpriteRoot> m_Sprites = new List<SpriteRoot>();

	public void AddSprite(SpriteRoot sprite)
	{
		if (!m_Sprites.Contains(sprite)) m_Sprites.Add(sprite);
		sprite.Managed = true;
	}
}

// A list of item objects kept as children of the list.
public class UIScrollList : MonoBehaviour
{
	readonly List<GameObject> m_Items = new List<GameObject>();

	public int Count { get { return m_Items.Count; } }

	public void AddItem(GameObject item)
	{
		item.transform.parent = transform;
		m_Items.Add(item);
	}

	public Transform GetItem(int index) { return m_Items[index].transform; }

	public void ClearList(bool destroy)
	{
		if (destroy) foreach (GameObject item in m_Items) Object.Destroy(item);
		m_Items.Clear();
	}
}
