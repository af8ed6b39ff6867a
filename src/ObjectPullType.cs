/// <summary>
/// Names a kind of pooled object. CarController.ShowExplosion only puts it in its error message.
/// </summary>
public enum ObjectPullType
{
	Expl_Plus_Big
}
