using System;

/// <summary>
/// A store purchase of one product finished or failed. Raised on the client by PaymentManager.
/// </summary>
public class PurchaseEventArgs : EventArgs
{
	public PurchaseEventArgs(string _ProductID)
	{
		this.ProductID = _ProductID;
	}

	public string ProductID { get; private set; }
}
