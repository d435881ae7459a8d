/*
 * Maps every two-letter context of the lowercased samples to the letters that followed it, then
 * makes names by random walks through that map. Followers are kept with repeats, so a frequent
 * transition is picked more often. GetNextName retries until a walk gives at least MinLength
 * letters and is not a sample itself.
 */
using System;
using System.Collections.Generic;

namespace GameData
{
	/// <summary>
	/// Makes up player names from the letter transitions (order 2) of a list of sample names.
	/// </summary>
	public class MarkovNameGenerator
	{
		private const int Order = 2;
		private const int MinLength = 4;
		private const int MaxLength = 9;
		private const char End = '$';

		private static readonly string[] DefaultSamples =
		{
			"Arvel", "Belisa", "Corvan", "Danika", "Elmor", "Faelin", "Gorrin", "Halvi", "Irmela", "Jastin",
			"Kelvar", "Lunara", "Morvin", "Nalder", "Orwen", "Pellas", "Quinra", "Roslin", "Sarvek", "Tamira",
			"Ulden", "Varessa", "Wendal", "Zefran"
		};

		private readonly Dictionary<string, List<char>> _next = new Dictionary<string, List<char>>();
		private readonly HashSet<string> _samples = new HashSet<string>();

		private MarkovNameGenerator(IEnumerable<string> samples)
		{
			foreach(string sample in samples)
			{
				string name = sample.ToLowerInvariant();
				_samples.Add(name);
				// Two leading spaces form the start context and End marks where a sample stops;
				// for "orwen" the keys run "  ", " o", "or", "rw", "we", "en", the last followed
				// by End.
				string text = new string(' ', Order) + name + End;
				for(int i = Order; i < text.Length; i++)
				{
					string key = text.Substring(i - Order, Order);
					List<char> list;
					if(!_next.TryGetValue(key, out list))
					{
						list = new List<char>();
						_next[key] = list;
					}
					list.Add(text[i]);
				}
			}
		}

		public static MarkovNameGenerator CreateDefault()
		{
			return new MarkovNameGenerator(DefaultSamples);
		}

		public string GetNextName()
		{
			string name = string.Empty;
			for(int attempt = 0; attempt < 100; attempt++)
			{
				name = Walk();
				if(name.Length >= MinLength && !_samples.Contains(name))
				{
					break;
				}
			}
			// After 100 failed attempts the last walk is used as it is.
			return char.ToUpperInvariant(name[0]) + name.Substring(1);
		}

		private string Walk()
		{
			string text = new string(' ', Order);
			// The walk stops at MaxLength letters, at End, or at a context no sample had.
			while(text.Length - Order < MaxLength)
			{
				List<char> list;
				if(!_next.TryGetValue(text.Substring(text.Length - Order), out list))
				{
					break;
				}
				char c = list[UnityEngine.Random.Range(0, list.Count)];
				if(c == End)
				{
					break;
				}
				text += c;
			}
			return text.Substring(Order);
		}
	}
}
