/*
 * Keeps an int split into a masked field and a key. Value's getter XORs them back together. Its
 * setter clamps, draws a fresh key and remasks. Loading unmasks the saved pair and assigns it
 * through Value, so a loaded value is clamped to this instance's bounds and re-keyed, and saving
 * it again usually gives different text.
 */
using System;
using System.Globalization;
using System.Text;

namespace ProtectedSystem
{
	/// <summary>
	/// An int kept XOR-masked with a per-instance key that changes on every write, optionally
	/// clamped to bounds. The saved form is Base64 of "masked:key".
	/// </summary>
	public class ProtectedParameter
	{
		private static Random _random = new Random();

		private int _masked;
		private int _key;
		private int _min = int.MinValue;
		private int _max = int.MaxValue;

		public ProtectedParameter()
		{
			Value = 0;
		}

		public ProtectedParameter(int min, int max)
		{
			_min = min;
			_max = max;
			// Zero goes through the clamp too, so bounds 5..10 start the value at 5.
			Value = 0;
		}

		public int Value
		{
			get { return _masked ^ _key; }
			set
			{
				int clamped = Math.Min(Math.Max(value, _min), _max);
				_key = _random.Next(int.MinValue, int.MaxValue);
				_masked = clamped ^ _key;
			}
		}

		public string GetEncryptionValue()
		{
			string text = _masked.ToString(CultureInfo.InvariantCulture) + ":" + _key.ToString(CultureInfo.InvariantCulture);
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		public void SetEncryptionValue(string s)
		{
			string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(s)).Split(':');
			// A saved pair "5:3" gives 5 ^ 3 = 6, which is then clamped and re-keyed.
			Value = int.Parse(parts[0], CultureInfo.InvariantCulture) ^ int.Parse(parts[1], CultureInfo.InvariantCulture);
		}

		public static ProtectedParameter operator --(ProtectedParameter p)
		{
			// This goes through the setter, so at _min the value stays at _min.
			p.Value = p.Value - 1;
			return p;
		}

		public static implicit operator int(ProtectedParameter p)
		{
			return p.Value;
		}
	}
}
