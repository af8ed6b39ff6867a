/// <summary>
/// The kind of request passed to BridgePHP.StartUser, which only puts it in its log.
/// </summary>
public enum WWW_MODE
{
	SAVE_RESULTS
}
