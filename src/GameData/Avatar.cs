/*
 * One catalogue avatar: Access compares the player's lifetime wins with Avatars.NeedWins for its
 * Id, and its textures load by that Id.
 */
using System;
using UnityEngine;

namespace GameData
{
	/// <summary>
	/// One avatar of the catalogue; Id is its index in Avatars.items.
	/// </summary>
	public class Avatar
	{
		public int Id;
		public string Name;

		public Avatar(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public bool Access
		{
			// Id 4 needs (4 - 3 + 1) * 10 = 20 wins.
			get { return Engine.User.Wins >= Avatars.NeedWins(Id); }
		}

		public string Conditions
		{
			get { return Localization.Get("lng_user_need_wins") + " " + Avatars.NeedWins(Id); }
		}

		public Texture2D Texture
		{
			get { return Engine.GetIco(Id); }
		}

		public Texture ChipTexture
		{
			// Chip files count from 1, so Id 0 loads chip_1.
			get { return ResolutionSwitchController.LoadTexture("chip/chip_" + (Id + 1)); }
		}

		public Texture DefaultChipTexture
		{
			get { return ResolutionSwitchController.LoadTexture("chip/chip_default"); }
		}
	}
}
