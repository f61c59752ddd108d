/// <summary>
/// Underlying values follow declaration order from zero, so new folders belong at the end.
/// </summary>
public enum MailBoxType {
	INBOX,
	OUTBOX,
	ARCHIVED,
	DELETED,
	NEWS,
	// Notices the server files for itself; they are not shown as mail.
	ServerNotifications
}
