// .NET has a static System.Collections.Generic.KeyValuePair (Unity's Mono had not): the alias keeps ConfigHelper's name ours.
global using KeyValuePair = com.SoltaTra.Service.KeyValuePair;

namespace com.SoltaTra.Service
{
	// One stored setting.
	public class KeyValuePair
	{
		public string Key { get; set; }
		public string Value { get; set; }

		/// <summary>
		/// An empty pair keeps Key and Value null until they are set.
		/// </summary>
		public KeyValuePair()
		{
		}

		public KeyValuePair(string key, string value)
		{
			Key = key;
			Value = value;
		}
	}
}
