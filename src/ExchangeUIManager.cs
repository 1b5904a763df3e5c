/*
 * Shows fixed price labels for three purchase tiers. Each tier button plays a click sound and then
 * calls the matching consumable purchase on the assigned IAPService, and the back button returns
 * to the wardrobe scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class ExchangeUIManager : MonoBehaviour
{
	public IAPService service;
	public Text textTier1;
	public Text textTier2;
	public Text textTier3;

	// Use this for initialization
	void Start()
	{
		// The prices are literal strings set once at start.
		textTier1.text = "USD 0.99";
		textTier2.text = "USD 3.99";
		textTier3.text = "USD 9.99";
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	public void OnClickTier1()
	{
		SoundManager.PlaySound("MenuClick");
		service.BuyConsumable1000();
	}

	public void OnClickTier2()
	{
		SoundManager.PlaySound("MenuClick");
		service.BuyConsumable5000();
	}

	public void OnClickTier3()
	{
		SoundManager.PlaySound("MenuClick");
		service.BuyConsumable15000();
	}

	public void OnClickBack()
	{
		GameManager.OnClickLoadScene("WardrobeScene");
	}
}
