/*
 * Lets the player buy ammo packs for a weapon or an equipment item. SetData reads the item type
 * and ID from the widget data. SliderChanged turns the slider into a pack count and price. The buy
 * buttons then send the purchase request using those cached totals. Weapons are paid with money
 * and equipment with gold, and only the matching spend button is shown.
 */
using UnityEngine;
using ServerClientCommon;

public class WidgetBuyAmmo : MenuWidget 
{
	// ***********************************************

	public UISprite		icnMain;

	public UIButton		btnSpendMoney;
	public UILabel		lblMoneyAmount;

	public UIButton		btnSpendGold;
	public UILabel		lblGoldAmount;

	public UISlider		sldrMain;

	public UILabel		lblAmmo;

	public Color		EnoughColor, NotEnoughColor;

	public string		strNotEnoghMoney;
	public string		strNotEnoghGold;

	// ***********************************************
	private UIWidget	CenterContainer;

	// ***********************************************
	private int		EquiptOrWeapon;	// 1=Weapon 2 = Equipt
	private int		WeaponID;

	private byte	AmmoPacksToAdd;
	private int		TotalBuyMoney	= 0;
	private int		TotalBuyGold	= 0;

	// ***********************************************
	
	void	Start()
	{
		CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);

		// widgetData[1] must parse as an int or SetData throws; it indexes Database.Weapons or
		// Database.Equipments depending on widgetData[0].
		WeaponID		= int.Parse(widgetData[1]);

		switch(widgetData[0])
		{
		case "Weapon":
			EquiptOrWeapon = 1;
			icnMain.spriteName = string.Format("weapon ({0})", Database.Weapons[WeaponID].SpriteNo);
			break;
			
		case "Equipment":
			EquiptOrWeapon = 2;
			icnMain.spriteName = string.Format("equipt ({0})", Database.Equipments[WeaponID].SpriteNo);
			break;
			
		default:
			// Any other type takes the equipment branch of SliderChanged, since that branch
			// handles every value except 1.
			EquiptOrWeapon = 0;
			break;
		}

		// Resets to the smallest purchase and recomputes the totals, so figures from a previous
		// item are not reused.
		sldrMain.value = 0f;
		SliderChanged();
	}

	public	void	SliderChanged()
	{
		int		tempMinAmmoPerBuy	= 0;
		int		tempAmmoCost		= 0;

		if(EquiptOrWeapon == 1)	// Weapon
		{
			tempMinAmmoPerBuy	= Database.Weapons[WeaponID].MinAmmoPerBuy;
			tempAmmoCost		= Database.Weapons[WeaponID].AmmoCost;

			btnSpendGold.gameObject.SetActive(false);
			btnSpendMoney.gameObject.SetActive(true);
		}
		else	// Equipt
		{
			tempMinAmmoPerBuy	= Database.Equipments[WeaponID].MinCountPerBuy;
			tempAmmoCost		= Database.Equipments[WeaponID].AmmoCost;

			btnSpendGold.gameObject.SetActive(true);
			btnSpendMoney.gameObject.SetActive(false);
		}

		// A value near zero buys one pack; otherwise the count is even, from 2 to 40, e.g. value
		// 0.25 gives round(5.75) = 6, times 2 = 12 packs, which fits in a byte.
		if(sldrMain.value < 0.01)
			AmmoPacksToAdd	= 1;
		else
			AmmoPacksToAdd	= (byte)(Mathf.RoundToInt(19f * sldrMain.value + 1) * 2);

		// Both totals hold the same price; only the one for the visible button is used by its
		// handler.
		TotalBuyGold = 
			TotalBuyMoney	= AmmoPacksToAdd * tempAmmoCost;
		
		// set the GUI
		lblAmmo.text	= string.Format("{0:N0}", AmmoPacksToAdd * tempMinAmmoPerBuy);

		lblMoneyAmount.text	= string.Format("{0:N0}", TotalBuyMoney);
		
		if(TotalBuyMoney > Manager.Client.Money)
			lblMoneyAmount.color = NotEnoughColor;
		else
			lblMoneyAmount.color = EnoughColor;

		lblGoldAmount.text	= string.Format("{0:N0}", TotalBuyGold);
		
		if(TotalBuyGold > Manager.Client.Gold)
			lblGoldAmount.color = NotEnoughColor;
		else
			lblGoldAmount.color = EnoughColor;
	}

	public	void	btnBuyWeaponAmmo_Clicked()
	{
		// Closes this widget before the check, so both outcomes return to the previous screen.
		GUIControl.Me.GoBack();

		// Uses the totals from the last SliderChanged call.
		if (Manager.Client.Money < TotalBuyMoney)
		{
			// Not Enoght Money
			GUIControl.Me.ShowToast(strNotEnoghMoney, 1f);
			GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Money");
		}
		else
		{
			// Enoght Money
			Manager.Session.SendRequest_WpnBuyAmmo(WeaponID, AmmoPacksToAdd);

			GUIControl.Me.WeaponShowcase.UpdateGUIInfo();
		}

		// Money and gold labels are refreshed on both paths.
		GUIControl.Me.UpdateGUIMoney();
		GUIControl.Me.UpdateGUIGold();
	}

	public	void	btnBuyEquiptAmmo_Clicked()
	{
		GUIControl.Me.GoBack();

		if (Manager.Client.Gold < TotalBuyGold)
		{
				// Not Enoght Gold
			GUIControl.Me.ShowToast(strNotEnoghGold, 1f);
			GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Gold");
		}
		else
		{
				// Enoght Gold
			Manager.Session.SendRequest_EqptBuyAmmo(WeaponID, AmmoPacksToAdd);

			GUIControl.Me.EquiptShowcase.UpdateGUIInfo();
		}

		GUIControl.Me.UpdateGUIMoney();
		GUIControl.Me.UpdateGUIGold();
	}
	
	void Update() 
	{
		base.Update();

		CenterContainer.alpha	= ShowPercent;
	}
}
