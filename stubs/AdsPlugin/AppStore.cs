// Stands in for the App Store (in-app purchase of points) that answers AppStorePlugin by SendMessage.
using UnityEngine;

public static class AppStore
{
	// Unpaid unless a test's own call sets it: no start, setting or host does.
	public static bool Paid { get; set; }

	public static void Buy(GameObject receiver, int points)
	{
		Debug.Log("AppStore.Buy " + points);
		PluginLater.Run("AppStore", delegate
		{
			if (!receiver)
				return;
			if (Paid)
			{
				receiver.SendMessage("AddPoints", points.ToString());
				receiver.SendMessage("GoOnSuccess");
			}
			else
				receiver.SendMessage("GoOnFail");
		});
	}
}
