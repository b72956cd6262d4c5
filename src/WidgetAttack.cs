/*
 * Drives the attack menu: it slides its left panel in and out with ShowPercent, pans a large map
 * texture inside a back container under drag deltas, and turns taps into mission selection by
 * mapping the tap into the map's coordinates and picking the first mission icon close enough.
 * SetData switches to menu music and refreshes every mission icon. UpdateGUIInfo shows the attack
 * cost, coloured by whether the player can afford it. The search button checks money, then energy,
 * before opening the search section. Start caches the containers and the left panel's initial
 * offset, so it must run before Update or any tap.
 */
using UnityEngine;
using ServerClientCommon;

public class WidgetAttack : MenuWidget 
{
	// ***********************************************

	public UILabel		lblAttackCost;

	public UITexture	IranMap;


	public string	strNotEnoughMoney;
	public string	strNotEnoughEnergy;

	public Color	EnoughColor, NotEnoughColor;

	// ***********************************************
	private UIWidget	LeftContainer;
	private UIWidget	BackContainer;

	public GUIMissionIcon[]		Missions;

	private int	InitValueLeft;

	public AudioSource		MissionSound;

	public	float	MinDistToMissionIcon = 10f;

	// ***********************************************
	
	void	Start()
	{
		LeftContainer = transform.FindChild("Left Container").GetComponent<UIWidget>();
		BackContainer = transform.FindChild("Back Container").GetComponent<UIWidget>();

		// Width of the slid-in panel; Update scales it by ShowPercent to place both edges.
		InitValueLeft = LeftContainer.rightAnchor.absolute;

		// Missions are numbered from 1 in array order, so reordering the array in the scene
		// renumbers them.
		int	n = 1;

		foreach(GUIMissionIcon icn in Missions)
		{
			icn.MissionNo = n;
			n++;
		}
	}

	
	/// <summary>
	/// Converts a pixel drag into fractions of the screen and moves the map's left and bottom
	/// anchors by that much, then undoes the move on any axis that would push the map past its
	/// bounds.
	/// </summary>
	public	void	MoveIranMap(Vector2 delta)
	{
		int		border = 20;

		float	deltaX = delta.x	/ Screen.width;
		float	deltaY = delta.y	/ Screen.height;

		IranMap.leftAnchor.relative += deltaX;
		IranMap.bottomAnchor.relative += deltaY;

		// Map offset inside the container; e.g. map width 2000, container width 1000 and left
		// anchor 0.2 give x = 1000 - 200 = 800.
		Vector2	mapClientPos = new Vector2((0.5f * IranMap.width) - BackContainer.width * IranMap.leftAnchor.relative,
											(0.5f * IranMap.height) - BackContainer.height * IranMap.bottomAnchor.relative);

		// Each check reverts only the axis it tests, so a diagonal drag that hits one edge still
		// moves along the other.
		if(mapClientPos.x < border - 300)	// Left
			IranMap.leftAnchor.relative -= deltaX;
		else if (IranMap.width - mapClientPos.x - BackContainer.width < border)	// Right
			IranMap.leftAnchor.relative -= deltaX;

		if(mapClientPos.y < border)	// Down
			IranMap.bottomAnchor.relative -= deltaY;
		else if (IranMap.height - mapClientPos.y - BackContainer.height < border - 70)	// UP
			IranMap.bottomAnchor.relative -= deltaY;

		// Right and top follow left and bottom, so each axis shifts both of its edges by the same
		// amount.
		IranMap.rightAnchor.relative		= IranMap.leftAnchor.relative;
		IranMap.topAnchor.relative		= IranMap.bottomAnchor.relative;
	}

	protected override void SetData(string serializedData)
	{
		base.SetData (serializedData);

		// Playback restarts only when the clip differs, so reopening the menu does not restart
		// music that is already playing.
		if(Manager.Me.BackgroundMusic.clip != Manager.Me.MenuMusicClip)
		{
			Manager.Me.BackgroundMusic.clip	= Manager.Me.MenuMusicClip;
			Manager.Me.BackgroundMusic.Play();
		}

		foreach(GUIMissionIcon icn in Missions)
			icn.UpdateGUIInfo();
	}

	/// <summary>
	/// The tap is scaled to container units, shifted by the same map offset MoveIranMap uses and
	/// re-centred on the map, then compared with each icon's local position.
	/// </summary>
	public	void	User_Taped(Vector3 screenPos)
	{
		Vector2 clientLoc = new Vector2( (screenPos.x / Screen.width) * BackContainer.width, 
												 (screenPos.y / Screen.height) * BackContainer.height); 

		Vector2 mapClientPos = new Vector2( (0.5f * IranMap.width) - BackContainer.width * IranMap.leftAnchor.relative,
											(0.5f * IranMap.height) - BackContainer.height * IranMap.bottomAnchor.relative);

		Vector2 loc = new Vector2(clientLoc.x + mapClientPos.x - IranMap.width / 2f, clientLoc.y + mapClientPos.y - IranMap.height / 2f);

		bool	found = false;

		// deselect all
		foreach(GUIMissionIcon icn in Missions)
		{
			icn.IsSelected = false;
		}
		foreach(GUIMissionIcon icn in Missions)
		{
			// The squared distance is compared with MinDistToMissionIcon directly, so the default
			// 10 selects icons within about 3.16 units; the break keeps at most one icon selected.
			float	dis = (new Vector2(icn.transform.localPosition.x, icn.transform.localPosition.y) - loc).sqrMagnitude;

			if(dis < MinDistToMissionIcon)
			{
				icn.IsSelected = true;
				found = true;

				MissionSound.Play();

				break;
			}
		}

		// A tap that misses every icon closes any open subsection.
		if(!found)
			GUIControl.Me.GoToSubSection(GUIControl.SUBSECTION.None, string.Empty);
	}

	public	void	btnSearch_Clicked()
	{
		int		amount				= Manager.Session.Func_AttackCost();
		int		enegryCurrAmount	= Manager.Session.Func_EnergyCurrentAmount();

		// Money is checked before energy, so a player short of both sees only the money toast and
		// the gold-purchase popup.
		if(amount > Manager.Client.Money)
		{
			GUIControl.Me.ShowToast(strNotEnoughMoney, 1f);

			GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Money");
		}
		else if(enegryCurrAmount < 1)
		{
			GUIControl.Me.TopWidget.btnEnergy_Clicked();
		}
		else
			GUIControl.Me.GoToSection(GUIControl.SECTION.AttackSearch, string.Empty);
	}

	public	void	btnSearchTutorial_Clicked()
	{
		GUIControl.Me.GoToSection(GUIControl.SECTION.AttackSearch, string.Empty);
	}

	public override void	UpdateGUIInfo()
	{
		base.UpdateGUIInfo ();

		int		amount		= Manager.Session.Func_AttackCost();

		lblAttackCost.text = amount.ToString();

		if(amount > Manager.Client.Money)
			lblAttackCost.color = NotEnoughColor;
		else
			lblAttackCost.color = EnoughColor;
	}
	
	void Update() 
	{
		base.Update();

		// Example: InitValueLeft 300 and ShowPercent 0.5 give edges -150 and 150; at 0 the panel
		// sits fully left of its anchor, and at 1 it is back at its initial place.
		LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1f));
		LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);

		if(!Manager.IsOnSplashScreen)
		{
			// Raises the volume by 2 per second, up to the configured maximum, reversing the
			// fade-down done in the search widget.
			Manager.Me.BackgroundMusic.volume	= Mathf.Min(Manager.Me.BackgroundMusic.volume + 2f * Time.deltaTime, Manager.Me.BackgroundMusicMaxVolume);
		}

		if(UpdateOnSecond)
			UpdateGUIInfo();
	}
}
