/*
 * Carousel of room buttons in a scroll view. Start lines up the existing children horizontally and
 * records the content position that centres each one. FixedUpdate scales every room by its
 * distance from the content position and eases the content toward the selected room.
 * Scrolling(true) hands control to the drag and lets the nearest room become the target again,
 * while tapping a room goes through SelectRoom and fixes that room as the target.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class SnapScrolling : MonoBehaviour
{
    private int roomCount;

    [Range(0, 500)]
    public int roomOffset;

    [Range(0, 20)]
    public float snapSpeed;

    [Range(0, 5)]
    public float scaleOffset;

    [Range(1, 20)]
    public float scaleSpeed;

    public Transform roomParent;

    public GameObject roomPrefab;

    public ScrollRect scrollRect;

    private GameObject[] instRooms;

    private Vector2[] roomsPos;

    private Vector2[] roomsScale;

    private RectTransform contentRect;

    private Vector2 contentVector;

    private int selectedRoomID;

    private bool isScrolling;

    private bool targetNearestRoom = true;

    void Start()
    {
        roomCount = roomParent.childCount;

        contentRect = roomParent.GetComponent<RectTransform>();
        instRooms = new GameObject[roomCount];
        roomsPos = new Vector2[roomCount];
        roomsScale = new Vector2[roomCount];
        contentVector = contentRect.anchoredPosition;

        // Starts on the middle room, for example room 2 of 5.
        selectedRoomID = roomCount / 2;

        SelectRoom(selectedRoomID);

        for (int i = 0; i < roomCount; i++)
        {
            instRooms[i] = roomParent.GetChild(i).gameObject;
            int tempI = i;
            instRooms[i].GetComponent<Button>().onClick.AddListener(() => SelectRoom(tempI));

            if (i == 0)
                continue;

            // Each room sits one prefab width plus roomOffset to the right of the room before it.
            // Its negated position is the content offset that brings it to the origin, and
            // roomsPos[0] stays at zero.
            instRooms[i].transform.localPosition = new Vector2(instRooms[i - 1].transform.localPosition.x + roomPrefab.GetComponent<RectTransform>().sizeDelta.x + roomOffset, instRooms[i].transform.localPosition.y);
            roomsPos[i] = -instRooms[i].transform.localPosition;
            

        }
    }

    void FixedUpdate()
    {
        if (contentRect.anchoredPosition.x >= roomsPos[0].x && !isScrolling || contentRect.anchoredPosition.x <= roomsPos[roomsPos.Length - 1].x && !isScrolling)
        {
            scrollRect.inertia = false;
        }

        float nearestPos = float.MaxValue;
        for (int i = 0; i < roomCount; i++)
        {
            float distance = Mathf.Abs(contentRect.anchoredPosition.x - roomsPos[i].x);

            if (targetNearestRoom && distance < nearestPos)
            {
                nearestPos = distance;
                selectedRoomID = i;

            }

            // With roomOffset 100 and scaleOffset 1, a distance of 200 gives 0.5 and a target
            // scale of 0.8, while a distance of 50 clamps to 1 and targets 1.3.
            float scale = Mathf.Clamp(1 / (distance / roomOffset) * scaleOffset, 0.5f, 1f);
            roomsScale[i].x = Mathf.SmoothStep(instRooms[i].transform.localScale.x, scale + 0.3f, scaleSpeed * Time.fixedDeltaTime);
            roomsScale[i].y = Mathf.SmoothStep(instRooms[i].transform.localScale.y, scale + 0.3f, scaleSpeed * Time.fixedDeltaTime);
            instRooms[i].transform.localScale = roomsScale[i];
        }

        float scrollVelocity = Mathf.Abs(scrollRect.velocity.x);
        if (scrollVelocity < 400 && !isScrolling)
            scrollRect.inertia = false;

        // Snapping waits while a drag is in progress or while the scroll still moves faster than
        // 400.
        if (isScrolling || scrollVelocity > 400) return;

        // With snapSpeed 10 and a 0.02 s step, t is 0.2 on each tick.
        contentVector.x = Mathf.SmoothStep(contentRect.anchoredPosition.x, roomsPos[selectedRoomID].x, snapSpeed * Time.fixedDeltaTime);
        contentRect.anchoredPosition = contentVector;
    }

    public void Scrolling(bool scroll)
    {
        isScrolling = scroll;
        if (scroll)
        {
            scrollRect.inertia = true;
            targetNearestRoom = true;
        }
    }

    private void SelectRoom(int index)
    {
        targetNearestRoom = false;
        selectedRoomID = index;
    }

    public void Choose()
    {
        SceneManager.LoadScene("Main");
        Admob.Instance.ShowAds();
    }

    public void Close()
    {
        Destroy(this.gameObject);
    }
}
