/*
 * Declares a callback that carries a session id and a user id string.
 */
namespace Briradex.DynamicRetail
{
    public delegate void Authenticated(int sessionId,string userID);
}
