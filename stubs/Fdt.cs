// Stand-in for the FDT interfaces (Jigfdt.Fdt100) between a frame application, a DTM and a child
// DTM: only the callbacks that this project and its framework stand-in call. Not the real type library.
namespace Jigfdt.Fdt100
{
	/// <summary>The child DTM's side of a channel's communication.</summary>
	public interface IFdtCommunicationEvents
	{
		void OnConnectResponse(string invokeId, string response);
		void OnDisconnectResponse(string invokeId, string response);
		void OnTransactionResponse(string invokeId, string response);
	}

	/// <summary>The frame application's callbacks and topology, handed to a DTM by Environment.</summary>
	public interface IFdtContainer
	{
		void OnErrorMessage(string systemTag, string errorMessage);
		void OnInvokedFunctionFinished(string invokeId, bool success);
		void OnOnlineStateChanged(string systemTag, string onlineState);
		void OnParameterChanged(string systemTag, string parameterName, string value);
		bool GetChildNodes(string systemTag, string channelPath, out string[] childNodes);
	}
}
