/*
 * Swaps between the normal and pressed visuals while the pointer is held. On click it opens the
 * room panel under the canvas and switches off the camera's pan-and-zoom component, which
 * LevelManager.Close switches back on.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class LevelButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [SerializeField]
    protected GameObject btnNormal;

    [SerializeField]
    protected GameObject btnPressed;

    [SerializeField]
    protected GameObject roomPanel;

    [SerializeField]
    protected Transform canvas;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Passing false sets the panel's position relative to the canvas instead of keeping its
        // world position.
        Instantiate(roomPanel, canvas, false);
        FindObjectOfType<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPanAndZoom>().enabled = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        btnNormal.SetActive(false);
        btnPressed.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        btnNormal.SetActive(true);
        btnPressed.SetActive(false);
    }
}
