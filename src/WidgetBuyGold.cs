/*
 * Shows the gold pack store and the gold-to-money exchange. Start fills the pack and exchange
 * labels from the database once. SetData scrolls to the gold or money section and colours each
 * exchange cost by whether the player's gold covers it. Each pack button starts a store purchase
 * through SoomlaStore. The exchange buttons go through ExchangeGold2Money, which asks for
 * confirmation in a popup instead of spending directly.
 */
using UnityEngine;
using Soomla.Store;
using ServerClientCommon;

public class WidgetBuyGold : MenuWidget 
{
	// ***********************************************

	[Header ("Small Pack")]
	public UILabel	lblTomanSmallAmount;
	public UILabel	lblBuyGoldSmallAmount;

	public UISprite		icnSaleSmall;
	public UILabel	lblPreSaleSmall;
	public UILabel	lblSalePercentSmall;

	[Header ("Medium Pack")]
	public UILabel	lblTomanMediumAmount;
	public UILabel	lblBuyGoldMediumAmount;

	public UISprite		icnSaleMedium;
	public UILabel	lblPreSaleMedium;
	public UILabel	lblSalePercentMedium;
	
	[Header ("Large Pack")]
	public UILabel	lblTomanLargeAmount;
	public UILabel	lblBuyGoldLargeAmount;

	public UISprite		icnSaleLarge;
	public UILabel	lblPreSaleLarge;
	public UILabel	lblSalePercentLarge;
	
	[Header ("Ex Large Pack")]
	public UILabel	lblTomanExLargeAmount;
	public UILabel	lblBuyGoldExLargeAmount;

	public UISprite		icnSaleExLarge;
	public UILabel	lblPreSaleExLarge;
	public UILabel	lblSalePercentExLarge;
	
	[Header ("Huge Pack")]
	public UILabel	lblTomanHugeAmount;
	public UILabel	lblBuyGoldHugeAmount;

	public UISprite		icnSaleHuge;
	public UILabel	lblPreSaleHuge;
	public UILabel	lblSalePercentHuge;

	[Header ("ExHuge Pack")]
	public UILabel	lblTomanExHugeAmount;
	public UILabel	lblBuyGoldExHugeAmount;

	public UISprite		icnSaleExHuge;
	public UILabel	lblPreSaleExHuge;
	public UILabel	lblSalePercentExHuge;


	[Header ("Unblieve Pack")]
	public UILabel	lblTomanUnblvAmount;
	public UILabel	lblBuyGoldUnblvAmount;

	public UISprite		icnSaleUnblv;
	public UILabel	lblPreSaleUnblv;
	public UILabel	lblSalePercentUnblv;
	
	[Header ("Exchange Money")]
	public UILabel	lblExGoldSmallAmount;
	public UILabel	lblExGoldMediumAmount;
	public UILabel	lblExGoldLargeAmount;
	public UILabel	lblExMoneySmallAmount;
	public UILabel	lblExMoneyMediumAmount;
	public UILabel	lblExMoneyLargeAmount;

	public UIScrollBar	scrBottom;
	/// <summary>
	/// Scroll bar values that bring the gold packs or the exchange section into view.
	/// </summary>
	public	float		GoldScrollPos	= 0.025f;
	public	float		MoneyScrollPos	= 0.925f;

	public	string		strNotEnoughGold;
	public	string		strExGold2MoneyTitle;
	public	string		strExGold2MoneyContent;

	public	Color		EnoughColor, NotEnoughColor;

	// ***********************************************
	private UIWidget 			CenterContainer;

	// ***********************************************
	
	void	Start()
	{
		CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();

		// BuyGoldItems indexes 1 to 5 line up with the payloads "1" to "5" passed by the matching
		// buy buttons.
		lblBuyGoldSmallAmount.text	= string.Format("{0:N0}", Database.BuyGoldItems[1].GoldAmount);
		lblBuyGoldMediumAmount.text	= string.Format("{0:N0}", Database.BuyGoldItems[2].GoldAmount);
		lblBuyGoldLargeAmount.text	= string.Format("{0:N0}", Database.BuyGoldItems[3].GoldAmount);
		lblBuyGoldExLargeAmount.text	= string.Format("{0:N0}", Database.BuyGoldItems[4].GoldAmount);
		lblBuyGoldHugeAmount.text		= string.Format("{0:N0}", Database.BuyGoldItems[5].GoldAmount);

		lblExGoldSmallAmount.text	= string.Format("{0:N0}", Database.ExGold2MoneyItems[1]);
		lblExGoldMediumAmount.text	= string.Format("{0:N0}", Database.ExGold2MoneyItems[2]);
		lblExGoldLargeAmount.text	= string.Format("{0:N0}", Database.ExGold2MoneyItems[3]);

		// Money labels show what each gold cost converts to through Database.GoldToMoney.
		lblExMoneySmallAmount.text	= string.Format("{0:N0}", Database.GoldToMoney(Database.ExGold2MoneyItems[1]));
		lblExMoneyMediumAmount.text	= string.Format("{0:N0}", Database.GoldToMoney(Database.ExGold2MoneyItems[2]));
		lblExMoneyLargeAmount.text	= string.Format("{0:N0}", Database.GoldToMoney(Database.ExGold2MoneyItems[3]));
	}
	
	/// <summary>
	/// Any other string leaves the scroll position as it was; the colours are refreshed on every
	/// call because gold may have changed since Start.
	/// </summary>
	protected override void SetData(string serializedData)
	{
		if(serializedData == "Gold")
		{
			scrBottom.value	= GoldScrollPos;
		}
		else if(serializedData == "Money")
		{
			scrBottom.value	= MoneyScrollPos;
		}

		// Uses >=, so owning exactly the cost counts as enough, matching the check in
		// ExchangeGold2Money.
		if(Manager.Client.Gold >= Database.ExGold2MoneyItems[1])
			lblExGoldSmallAmount.color	= EnoughColor;
		else
			lblExGoldSmallAmount.color	= NotEnoughColor;

		if(Manager.Client.Gold >= Database.ExGold2MoneyItems[2])
			lblExGoldMediumAmount.color	= EnoughColor;
		else
			lblExGoldMediumAmount.color	= NotEnoughColor;

		if(Manager.Client.Gold >= Database.ExGold2MoneyItems[3])
			lblExGoldLargeAmount.color	= EnoughColor;
		else
			lblExGoldLargeAmount.color	= NotEnoughColor;
	}

	public	void	btnBuyGoldSmall_Clicked()
	{
		// Store errors are caught and logged, so a failing purchase call does not propagate out of
		// the button handler; the second argument is the payload given to BuyMarketItem.
		try
		{
			SoomlaStore.BuyMarketItem("SFsmallPackGold", "1");
		} 
		catch (System.Exception e) 
		{
			AndroidPlugin.LogError("SOOMLA: " + e.Message);
		}
	}

	public	void	btnBuyGoldMedium_Clicked()
	{
		try
		{
			SoomlaStore.BuyMarketItem("SFmediumPackGold", "2");
		} 
		catch (System.Exception e) 
		{
			AndroidPlugin.LogError("SOOMLA: " + e.Message);
		}
	}

	public	void	btnBuyGoldLarge_Clicked()
	{
		try
		{
			SoomlaStore.BuyMarketItem("SFlargePackGold", "3");
		} 
		catch (System.Exception e) 
		{
			AndroidPlugin.LogError("SOOMLA: " + e.Message);
		}
	}

	public	void	btnBuyGoldExLarge_Clicked()
	{
		try
		{
			SoomlaStore.BuyMarketItem("SFextralargePackGold", "4");
		} 
		catch (System.Exception e) 
		{
			AndroidPlugin.LogError("SOOMLA: " + e.Message);
		}
	}

	public	void	btnBuyGoldHuge_Clicked()
	{
		try
		{
			SoomlaStore.BuyMarketItem("SFhugePackGold", "5");
		} 
		catch (System.Exception e) 
		{
			AndroidPlugin.LogError("SOOMLA: " + e.Message);
		}
	}

	public	void	btnBuyGoldExHuge_Clicked()
	{
		try
		{
			SoomlaStore.BuyMarketItem("SFexhugePackGold", "6");
		} 
		catch (System.Exception e) 
		{
			AndroidPlugin.LogError("SOOMLA: " + e.Message);
		}
	}

	public	void	btnBuyGoldUnblv_Clicked()
	{
		try
		{
			SoomlaStore.BuyMarketItem("SF1Unbelievable", "7");
		} 
		catch (System.Exception e) 
		{
			AndroidPlugin.LogError("SOOMLA: " + e.Message);
		}
	}


	/// <summary>
	/// exItemID selects the gold cost in Database.ExGold2MoneyItems; the three buttons pass 1, 2 or
	/// 3.
	/// </summary>
	public	void	ExchangeGold2Money(int exItemID)
	{
		if(Manager.Client.Gold >= Database.ExGold2MoneyItems[exItemID])
		{
			// Closes this widget before opening the confirmation popup.
			GUIControl.Me.GoBack();

			// Joins, in this order, the title, the content with the money amount filled in, the
			// gold cost, the action tag "ExGold2Money" and the item ID into one '#'-separated
			// string for the SureToSpendGold popup.
			GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SureToSpendGold, 
			                               string.Format("{0}#{1}#{2}#{3}#{4}", 
			              				strExGold2MoneyTitle,
			              				string.Format(strExGold2MoneyContent, Database.GoldToMoney(Database.ExGold2MoneyItems[exItemID])),
			              				Database.ExGold2MoneyItems[exItemID],
			              				"ExGold2Money",
			              				exItemID));
		}
		else
		{
			// Without enough gold the widget stays open and scrolls to the gold packs so the
			// player can buy more.
			GUIControl.Me.ShowToast(strNotEnoughGold, 1f);
			scrBottom.value = GoldScrollPos;
		}
	}
	public	void	btnExGold2MoneySmall_Clicked()
	{
		ExchangeGold2Money(1);
	}
	public	void	btnExGold2MoneyMedium_Clicked()
	{
		ExchangeGold2Money(2);
	}
	public	void	btnExGold2MoneyLarge_Clicked()
	{
		ExchangeGold2Money(3);
	}

	void Update() 
	{
		base.Update();

		// Fades the center container in step with ShowPercent.
		CenterContainer.alpha	= ShowPercent;
	}
}
