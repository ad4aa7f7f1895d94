/*
 * Base class that gives each subclass the record's own "id" and the "device" id it belongs to.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public abstract class JsonData
	{
		[JsonProperty(PropertyName = "id")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "device")]
		public int DeviceId { get; set; }
	}
}
