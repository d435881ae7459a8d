using System;
using UnityEngine;

namespace GameData
{
	/// <summary>
	/// One avatar of the catalogue; Id is its index in Avatars.items. Textures load on first use.
	/// </summary>
	public class Avatar
	{
		public int Id;
		public string Name;

		private Texture2D _texture;
		private Texture2D _chip;
		private Texture2D _defaultChip;

		public Avatar(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int NeedWins
		{
			get { return Avatars.NeedWins(Id); }
		}

		public bool Access
		{
			get { return Engine.User.Wins >= NeedWins; }
		}

		public string Conditions
		{
			get { return Localization.Get("lng_user_need_wins") + " " + NeedWins; }
		}

		public Texture2D Texture
		{
			get { return _texture ?? (_texture = Engine.GetIco(Id)); }
		}

		public Texture ChipTexture
		{
			get { return _chip ?? (_chip = ResolutionSwitchController.LoadTexture("chip/chip_" + (Id + 1))); }
		}

		public Texture DefaultChipTexture
		{
			get { return _defaultChip ?? (_defaultChip = ResolutionSwitchController.LoadTexture("chip/chip_default")); }
		}
	}
}
