// Stand-in for the SponsorPay / Fyber Unity plugin (namespace SponsorPay): the Brand Engage
// (rewarded video) calls the scripts make. There are no offers here: a request answers at once
// through OnBrandEngageRequestResponseReceived with false (no offer), and StartBrandEngage, which
// needs an offer, plays nothing and raises nothing.
using System;

namespace SponsorPay
{
	public class SponsorPayPlugin
	{
		/// <summary>
		/// The answer to RequestBrandEngageOffers: whether offers are available.
		/// </summary>
		public event Action<bool> OnBrandEngageRequestResponseReceived;

		// With no server and no offer these two are never raised.
#pragma warning disable 0067
		/// <summary>
		/// A request that failed, with the message.
		/// </summary>
		public event Action<string> OnBrandEngageRequestErrorReceived;

		/// <summary>
		/// How a played offer ended ("CLOSE_FINISHED", "CLOSE_ABORTED", "ERROR").
		/// </summary>
		public event Action<string> OnBrandEngageResultReceived;
#pragma warning restore 0067

		/// <summary>
		/// Answers that no offer is available.
		/// </summary>
		public void RequestBrandEngageOffers(string _CurrencyID, bool _QueryVCS)
		{
			Action<bool> handler = OnBrandEngageRequestResponseReceived;
			if (handler != null)
				handler(false);
		}

		/// <summary>
		/// With no offer there is nothing to play.
		/// </summary>
		public void StartBrandEngage()
		{
		}
	}
}
