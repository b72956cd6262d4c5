/*
 * Holds references to one leaderboard row's labels, league icon and waiting indicators for other
 * code to fill; it has no behaviour of its own.
 */
using UnityEngine;

public class GUITopPlayer : MonoBehaviour {


    public UILabel lblNumber;
    public UILabel lblPlayerName;
    public UILabel lblPlayerLevel;
    public UILabel lblPlayerTrophy;
    public UISprite icnLeague;
    public GUIWaiting[] Waitings;

}
