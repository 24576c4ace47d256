// Stand-in for the in-app billing plug-in: the catalogue from store.json; every purchase answers unpaid (tests alone may make it pay).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

public class QuavilixBillingManager : Singleton<QuavilixBillingManager>
{
	public enum PurchaseStatus
	{
		Ask,
		Purchased,
		Failed,
	}

	class Catalogue
	{
		public List<QuavilixProduct> screen_products = new List<QuavilixProduct>();
		public List<QuavilixInGameProduct> in_game_products = new List<QuavilixInGameProduct>();
	}

	/// <summary>
	/// The purchase check stays in force: only the tests (InternalsVisibleTo) may make the store answer paid.
	/// </summary>
	internal static bool TestPaid;

	static Catalogue ReadCatalogue()
	{
		string path = Path.Combine(Application.persistentDataPath, "store.json");
		return File.Exists(path) ? JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(path)) : new Catalogue();
	}

	public Dictionary<string, QuavilixProduct> IAPScreenProducts
	{
		get { return ReadCatalogue().screen_products.ToDictionary(p => p.code); }
	}

	public Dictionary<string, QuavilixInGameProduct> IAPInGameProducts
	{
		get { return ReadCatalogue().in_game_products.ToDictionary(p => p.code); }
	}

	/// <summary>
	/// Answers a frame later: failed, not cancelled.
	/// </summary>
	public void Purchase(string code, string source, Action<PurchaseStatus, string, bool, bool> cb)
	{
		Driver.Log("Billing purchase " + code + " from " + source);
		Driver.NextFrame(() =>
		{
			bool paid = TestPaid && Application.internetReachability != NetworkReachability.NotReachable;
			Driver.Log("Billing " + code + (paid ? " paid" : " unpaid"));
			cb(paid ? PurchaseStatus.Purchased : PurchaseStatus.Failed, code, paid, false);
		});
	}

	public void ShowSuccessfulPurchaseResponse(PurchaseStatus status, QuavilixProduct product, Action<bool> cb)
	{
		GameObject popUp = new GameObject("AndroidPopUp");
		popUp.AddComponent<EventDispatcher>();
		popUp.AddComponent<AndroidPopUp>().Show("Purchase successful: " + product.code, cb);
	}
}
