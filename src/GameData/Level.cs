using System;
using System.Collections;

namespace GameData
{
	/// <summary>
	/// One level: its body (the board LevelData sends and reads) and the player's progress on it.
	/// </summary>
	public class Level
	{
		public int Id;
		public int GlobalId;
		public int StageIndex;
		public Level Next;

		public int Width;
		public int Height;
		public int StartBox;
		public int[] Colors = new int[0];
		public int[] MoveBoxes = new int[0];
		public int[] Path = new int[0];
		public int[] ReversePath = new int[0];
		public int ReverseStartBox = -1;

		/// <summary>
		/// Fewest steps of a won game; 0 = never won.
		/// </summary>
		public int Steps;
		public int BestSteps = int.MaxValue;
		public bool Star;

		public Hashtable ToHashtable()
		{
			Hashtable hash = new Hashtable();
			hash["width"] = Width;
			hash["height"] = Height;
			hash["startBox"] = StartBox;
			hash["colors"] = Colors;
			hash["moveBoxes"] = MoveBoxes;
			hash["path"] = Path;
			hash["reversePath"] = ReversePath;
			hash["reverseStartBox"] = ReverseStartBox;
			return hash;
		}

		/// <summary>
		/// Reads a body made by ToHashtable (numbers may arrive as double, arrays as ArrayList); a
		/// missing key keeps the current value.
		/// </summary>
		public void Set(Hashtable hash)
		{
			Width = SharpExtension.ToInt(hash["width"], Width);
			Height = SharpExtension.ToInt(hash["height"], Height);
			StartBox = SharpExtension.ToInt(hash["startBox"], StartBox);
			Colors = ToInts(hash["colors"], Colors);
			MoveBoxes = ToInts(hash["moveBoxes"], MoveBoxes);
			Path = ToInts(hash["path"], Path);
			ReversePath = ToInts(hash["reversePath"], ReversePath);
			ReverseStartBox = SharpExtension.ToInt(hash["reverseStartBox"], ReverseStartBox);
		}

		public Hashtable GetPrefs()
		{
			Hashtable hash = new Hashtable();
			hash["steps"] = Steps;
			hash["best"] = BestSteps;
			hash["star"] = Star ? 1 : 0;
			return hash;
		}

		/// <summary>
		/// Takes saved or server progress, keeping the better result: fewer steps, a star once earned.
		/// </summary>
		public void SetPrefs(Hashtable hash)
		{
			if(hash == null)
			{
				return;
			}

			int steps = SharpExtension.ToInt(hash["steps"], 0);
			if(steps > 0 && (Steps == 0 || steps < Steps))
			{
				Steps = steps;
			}

			int best = SharpExtension.ToInt(hash["best"], int.MaxValue);
			BestSteps = Math.Min(BestSteps, best > 0 ? best : int.MaxValue);
			if(Steps > 0)
			{
				BestSteps = Math.Min(BestSteps, Steps);
			}

			Star = Star || SharpExtension.ToInt(hash["star"], 0) == 1;
		}

		private static int[] ToInts(object value, int[] def)
		{
			IList list = value as IList;
			if(list == null)
			{
				return def;
			}

			int[] result = new int[list.Count];
			for(int i = 0; i < list.Count; i++)
			{
				result[i] = SharpExtension.ToInt(list[i], 0);
			}
			return result;
		}
	}
}
