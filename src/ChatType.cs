//채팅 메시지 종류
public enum ChatType {
	/// <summary>
	/// Sent as an int through Rpc_addNetMsg, so the member order must match on all clients.
	/// </summary>
	System,
	Notice
}
