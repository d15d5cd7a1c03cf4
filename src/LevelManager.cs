/*
 * Fills the room panel's child entries from the configured room list, and closes the panel while
 * restoring camera pan-and-zoom.
 */
using UnityEngine;
using TMPro;

public class LevelManager : MonoBehaviour
{
    [SerializeField]
    protected RoomDetail[] rooms;

    [SerializeField]
    protected Transform roomContainer;

    [SerializeField]
    protected GameObject parent;

    void Start()
    {
        for (int i = 0; i < rooms.Length; i++)
        {
            // Room i goes to child i, so the container needs at least as many children as there
            // are rooms.
            roomContainer.GetChild(i).GetComponent<Room>().SetRoom(rooms[i]);
        }
    }

    public void Close()
    {
        FindObjectOfType<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPanAndZoom>().enabled = true;
        Destroy(parent);
    }
}
