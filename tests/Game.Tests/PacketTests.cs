using System.Globalization;
using System.Xml.Linq;
using Network;
using Xunit;

/// <summary>
/// Network.Packet's own rules: which packets are requests, and how a reply reaches the callbacks.
/// </summary>
public class PacketTests
{
	[Fact]
	public void RequestGetsIdAndFireAndForgetDoesNot()
	{
		Packet request = new Packet("GETTIME", () => { }, (System.Action)null);
		Packet command = new Packet("QUIT");

		Assert.True(request.IsRequest);
		Assert.EndsWith(" -x" + request.ID, request.Data);
		Assert.False(command.IsRequest);
		Assert.Equal("QUIT", command.Data);
	}

	[Fact]
	public void OkReplyRunsSuccessAndErrorReplyHandsItsMessageToFailed()
	{
		bool succeeded = false;
		string failure = null;
		Packet ok = new Packet("GETTIME", () => succeeded = true, _Msg => failure = _Msg);
		ok.ResponseParser(XDocument.Parse("<R><R ID=\"1\" CODE=\"OK\"/><P/></R>"));
		ok.ResponseHandler();
		Assert.False(succeeded);	// not resolved yet: dropped
		ok.Resolved = true;
		ok.ResponseHandler();
		Assert.True(succeeded);
		Assert.Null(failure);

		Packet error = new Packet("LOGIN", () => succeeded = false, _Msg => failure = _Msg);
		error.ResponseParser(XDocument.Parse("<R><R ID=\"2\" CODE=\"ERROR\" MSG=\"WRONG_PASSWORD\"/></R>"));
		error.Resolved = true;
		error.ResponseHandler();
		Assert.True(succeeded);
		Assert.Equal("WRONG_PASSWORD", failure);
	}

	/// <summary>J6: SETMONEY (add chips at the poker table) writes its amount with a point in any culture, as the server reads it.</summary>
	[Fact]
	public void SetMoneyAmountIsWrittenWithAPointInAnyCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.StartsWith("SETMONEY -d5 -m1.5 -r1", new Network.Packets.SetPokerMoney(5, 1.5, true, null, null, null).Data);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
