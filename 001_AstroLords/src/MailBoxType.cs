/// <summary>
/// Underlying values follow declaration order from zero, so new folders belong at the end.
/// </summary>
public enum MailBoxType {
	INBOX,
	OUTBOX,
	ARCHIVED,
	DELETED,
	NEWS
}
