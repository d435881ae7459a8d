/*
 * Shows one avatar as a row. SetAvatar draws its icon, its name and a status line. OnClick lets an
 * unlocked avatar become the user's, redraws the old and new rows, and saves the user.
 */
using UnityEngine;

public class AvatarListItem : MonoBehaviour
{
	/// <summary>
	/// This is the row holding the user's current avatar. It is shared by all rows so that a click
	/// elsewhere can clear its selected mark.
	/// </summary>
	public static AvatarListItem LastSelected; 

	public UITexture Ico;
	public UILabel Desc;
	public GameObject Selected;
	public GameObject Locked;
	
	public GameData.Avatar Avatar;
	
	public void SetAvatar(GameData.Avatar avatar)
	{
		bool isSelected = Engine.User.Avatar == avatar; 

		Avatar = avatar;
		Selected.SetActive(isSelected); 

		Ico.mainTexture = avatar.Texture; 

		if(isSelected)
		{
			LastSelected = this; 
		}

		string desc = avatar.Name.ToUpper() + "\n"; 
		Locked.SetActive(false); 
		if(isSelected)
			desc += Localization.Get("lng_user_selected"); 
		else
		if(avatar.Access)
		{
			desc += Localization.Get("lng_user_access");
		}
		else
		{
			desc += avatar.Conditions; 
			Locked.SetActive(true); 
		}
		
		Desc.text = desc; 
	}
	
	public void OnClick()
	{
		if(Avatar.Access)
		{
			Engine.User.Avatar = Avatar;
			// The old row is redrawn after the user's avatar changes, so it drops its selected
			// mark. Redrawing this row next makes it the new LastSelected.
			LastSelected.SetAvatar(LastSelected.Avatar);
			this.SetAvatar (this.Avatar);
			
			Engine.User.Save(); 
		}
		else
		{
			Debug.Log("Not access!"); 
		}
	}
}
