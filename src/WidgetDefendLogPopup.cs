/*
 * Popup for the latest defence log entry. Show lights the home section's message notification,
 * shows the loot and trophy change from DefenceLogs[0], and requests the attacker's user data.
 * UpdateAttackerInfo then fills in the attacker's name, level and rank and hides the waiting
 * indicator.
 */
using UnityEngine;

using ServerClientCommon;

public 	class WidgetDefendLogPopup : MenuWidget	
{
	// ***********************************************
	
	public GUIWaiting	waiting;

	public UISprite		icnRank;
	public UILabel		lblAttackerName;
	public UILabel		lblAttackerLevel;
	public UILabel		lblLootMoney;
	public UILabel		lblTrophyChange;

	// ***********************************************
	
	private UIPanel		MyPanel;

	// ***********************************************
	
	void	Start()
	{
		MyPanel = GetComponent<UIPanel>();
	}
	
	public override void Show(float delay, string serializedData)
	{
		base.Show(delay, serializedData);

		// Update nofication
		WidgetTerrority	widTer = GUIControl.Me.FindSection<WidgetTerrority>(GUIControl.SECTION.Home);
		
		widTer.icnMessageNotification.gameObject.SetActive(true);

		// Requires at least one defence log; entry 0 is the one shown.
		int[] 	idList = new int[]{Manager.Client.DefenceLogs[0].AttackerClientID};
		Manager.Session.SendRequest_UsrData(string.Format("PopupDefendLog"), idList);
		
		lblLootMoney.text			= string.Format("{0:N0}", Manager.Client.DefenceLogs[0].MoneyChange);
		// 128 is subtracted before display, e.g. a stored 120 shows as -8.
		lblTrophyChange.text		= (Manager.Client.DefenceLogs[0].TrophyChange - 128).ToString();
	}

	public	void		UpdateAttackerInfo(GameClient[] attackers)
	{
		// Only the first attacker in the array is used, matching the single ID requested in Show.
		GameClient	attacker	= attackers[0];
		
		string	tempName	= string.Empty;
		
		foreach(char c in attacker.Name)
			if(c != '\0')
				tempName += c;

		// Null characters are dropped and line breaks in the PersianFix output become spaces, so
		// the name stays on one line.
		lblAttackerName.text	= GUIControl.PersianFix(tempName).Replace('\n', ' ');
		lblAttackerLevel.text	= string.Format("LV. {0}", Database.XPtoLevel(attacker.XP));

		// The league is found from the trophy count, and its Category picks the rank sprite name.
		int		attackerLeagueID	= Database.TrophyToLeague(attacker.Trophy);
		Database.LeagueData		league		= Database.Leagues[attackerLeagueID];

		icnRank.spriteName		= string.Format("rank {0}", league.Category);
		
		waiting.gameObject.SetActive(false);
	}
	
	void Update() 
	{
		base.Update();
		
		MyPanel.alpha	= ShowPercent;
	}
}
