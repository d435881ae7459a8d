/*
 * A named group of levels; Game.Stages holds these and walks their Levels in order.
 */
using System;

namespace GameData
{
	public class Stage
	{
		public string Name = string.Empty;
		public Level[] Levels = new Level[0];
	}
}
