using System;

namespace GameData
{
	public static class Avatars
	{
		/// <summary>
		/// The first FreeAvatars are open at once; each later one needs WinsStep more blitz wins.
		/// </summary>
		private const int FreeAvatars = 3;
		private const int WinsStep = 10;

		public static Avatar[] items = Create("Kitty", "Foxy", "Owlet", "Bruin", "Hopper", "Panda", "Stripes", "Drake");

		public static int NeedWins(int id)
		{
			return id < FreeAvatars ? 0 : (id - FreeAvatars + 1) * WinsStep;
		}

		private static Avatar[] Create(params string[] names)
		{
			Avatar[] result = new Avatar[names.Length];
			for(int i = 0; i < names.Length; i++)
			{
				result[i] = new Avatar(i, names[i]);
			}
			return result;
		}
	}
}
