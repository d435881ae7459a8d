/*
 * One leaderboard row. SetData fills the avatar, name and score, and shows the league badge only
 * for a non-zero league.
 */
using UnityEngine;

public class TopListItem : MonoBehaviour {
	public UITexture Avatar;
	public UILabel Name;
	public UILabel Score;
	public UISprite League;
	
	public void SetData(int avatar, string characterName, string score, int league = 0)
	{
		Avatar.mainTexture = Engine.GetIco(avatar);
		Name.text = characterName;
		Score.text = score;
		if(league != 0)
		{
			League.spriteName = "league_" + league;
			League.SetActive(true);
		}
		else
		{
			League.SetActive(false);
		}
	}
}
