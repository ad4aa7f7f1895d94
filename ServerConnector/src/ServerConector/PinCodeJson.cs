/*
 * Maps one PIN code entry: its position, the PIN text, a name, notify and enabled flags, and
 * outputs.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class PinCodeJson : JsonData
	{
		[JsonProperty(PropertyName = "position")]
		public int Position { get; set; }

		[JsonProperty(PropertyName = "pin")]
		public string Pin { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "notify")]
		public bool Notify { get; set; }

		/// <summary>
		/// Outputs is one string, not a list, and its format is left to the code that fills it.
		/// </summary>
		[JsonProperty(PropertyName = "outputs")]
		public string Outputs { get; set; }

		[JsonProperty(PropertyName = "enabled")]
		public bool Enabled { get; set; }
	}
}
