/*
 * Base class for behaviours that react to connection and room events: a subclass overrides the
 * empty virtual hooks, and other code may invoke the public Action fields, which nothing in this
 * class raises.
 */
using UnityEngine;

public abstract class NetworkMonoBehavior : MonoBehaviour
{
    public System.Action OnConnectedEvent;
    public System.Action OnConnectedToMasterEvent;
    public System.Action<string> OnConnectionFailEvent;
    public System.Action OnCreatedRoomEvent;
    public System.Action<string> OnCreateRoomFailedEvent;
    public System.Action OnDisconnectedEvent;
    public System.Action OnJoinedRoomEvent;
    public System.Action<string> OnJoinRoomFailedEvent;
    public System.Action OnLeftRoomEvent;
    public System.Action OnPlayerConnectedEvent;
    public System.Action OnPlayerDisconnectedEvent;
    public System.Action OnRandomJoinFailedEvent;
    public System.Action OnReceivedRoomListUpdateEvent;

    public virtual void OnConnected()
    {
    }

    public virtual void OnConnectedToMaster()
    {
    }

    public virtual void OnConnectionFail(string error)
    {
    }

    public virtual void OnCreatedRoom()
    {
    }

    public virtual void OnCreateRoomFailed(string error)
    {
    }

    public virtual void OnDisconnected()
    {
    }

    public virtual void OnJoinedRoom()
    {
    }

    public virtual void OnJoinRoomFailed(string error)
    {
    }

    public virtual void OnLeftRoom()
    {
    }

    /// <summary>
    /// This and OnReceivedRoomListUpdate are not virtual, so a subclass can only hide them with
    /// new, and calls through a base reference still reach these empty bodies.
    /// </summary>
    public void OnRandomJoinFailed(string error)
    {
    }

    public void OnReceivedRoomListUpdate()
    {
    }
}
