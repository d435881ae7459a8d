/*
 * Lists every avatar by hiding all pooled items and reusing them in the grid on each Show. Update
 * redraws the fish count whenever Engine.Fish changes.
 */
using UnityEngine;

public class ProfileAvatarsScreen : BaseScreen {

	public GameObjectPull Pull;
	public UIGrid Grid;
	public UILabel CurrentFish;
	/// <summary>
	/// Starts at -1 so the first Update draws the count. Show does not reset it.
	/// </summary>
	private int _lastFish = -1;

	#region Overrides
	public override void Show()
	{
		base.Show();

		Pull.HideAll();
		for(int i = 0; i < GameData.Avatars.items.Length; i++)
		{
			var item = Pull.Get();
			item.SetActive(true);
			item.GetComponent<AvatarListItem>().SetAvatar(GameData.Avatars.items[i]);
		}

		Grid.Reposition();

		GoogleAnalyticsV4.instance.LogScreen("ProfileAvatars");
	}
	#endregion Overrides

	public void Update()
	{
		if(_lastFish != Engine.Fish.Value)
		{
			_lastFish = Engine.Fish.Value;
			CurrentFish.text = _lastFish.ToString();
		}
	}
}
