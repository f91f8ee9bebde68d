/*
 * Declares an empty networked behaviour with no fields or methods.
 */
using Mirror;

public class SetPositionNewClient : NetworkBehaviour
{
    
}
