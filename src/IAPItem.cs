/*
 * Holds one store item's data and forwards a purchase of it to IAPController.
 */
using UnityEngine;
using UnityEngine.UI;


public class IAPItem : MonoBehaviour {

	public Text ItemPriceText;
	
	public string i_id;
	public string i_name;
	public bool i_isConsumable;
	public int i_takeValue;

	public void BuyItem () 
	{
		IAPController.Instance.BuyItem (this);
	}		
}
