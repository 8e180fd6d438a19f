/*
 * Stores and retrieves values of any type under string identifiers, with each call choosing the
 * type.
 */
namespace gs.services
{
    public interface Information
	{
		void SetIdentifier<T> (string identifier, T value);
		T GetIdentifier<T> (string identifier);
	} 
}
