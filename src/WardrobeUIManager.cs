/*
 * Feeds the skin pager with the page count and builds each page from the shop items. Reaching an
 * unlocked page selects that skin for the player. The shown item can be bought with the player's
 * currency.
 */
using UnityEngine;
using UnityEngine.UI;

public class WardrobeUIManager : MonoBehaviour, ContinuousPager.Listener
{
	public ContinuousPager pager;
	// Page prefab: a Text on its root for the name, a Text on its first child for the cost.
	public GameObject page;

	private ShopItem[] items;
	private int shownIndex;

	void Start()
	{
		items = ShopItems.All();
		// Set before Initialize so the pager opens on the player's current skin.
		pager.currentPage = Singleton<PlayerSession>.Instance.Info.skin;
		pager.Initialize();
	}

	public int PageCount()
	{
		return items.Length;
	}

	public GameObject LoadPageAtIndex(int index)
	{
		GameObject obj = (GameObject)Instantiate(page);
		obj.GetComponent<Text>().text = items[index].name;
		obj.transform.GetChild(0).GetComponent<Text>().text = items[index].Unlocked ? "" : items[index].purchase_cost.ToString();
		return obj;
	}

	public void OnPageChanged(int index)
	{
		shownIndex = index;
		if (items[index].Unlocked) {
			PlayerInfo info = Singleton<PlayerSession>.Instance.Info;
			info.skin = index;
			info.skinPrefab = items[index].PrefabResourcePath();
		}
	}

	public void OnClickBuy()
	{
		ShopItem item = items[shownIndex];
		PlayerInfo info = Singleton<PlayerSession>.Instance.Info;
		// The purchase is refused for an owned or unbuyable item, or when the total is short: 300
		// held against a 500 cost returns here.
		if (item.Unlocked || !item.purchaseable || info.CurrencyTotal < item.purchase_cost) {
			return;
		}

		info.CurrencyTotal -= item.purchase_cost;
		item.Unlocked = true;
		OnPageChanged(shownIndex);
		pager.GetPage(shownIndex).transform.GetChild(0).GetComponent<Text>().text = "";
	}

	public void OnClickBack()
	{
		GameManager.OnClickLoadScene("LevelScene");
	}
}
