// Stand-in for the SimpleJSON library: parses JSON text into a JSONNode tree.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		// Empty or malformed text parses to null.
		public static JSONNode Parse(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
				return null;

			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return JSONNode.FromElement(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
