/// <summary>
/// Observer that receives a message enum value, its sender and an untyped data object.
/// </summary>
public interface IObserverWK
{
	void Notify(EObserverMessageWK message, object sender, object data);
}
