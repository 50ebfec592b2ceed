/*
 * Shows one symbol or translation as a tile. Tapping an unlocked tile asks GameMatch.ClaimLandSpot
 * for the next free spot on its side and moves the tile there. A placed tile is locked, its button
 * is turned off, and the spot records it; passing null unlocks the tile and returns it to where it
 * stood at Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GrabTile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameMatch script;
    public RectTransform rectTransform;
    public Image image;

    public int ID;
    public TMP_Text text;
    public bool symbol;
    public LandSpot landSpot;
    public bool locked;

    private Vector2 initPos;
    private bool fly;
    private bool moved;
    private Vector3 totalMove;

    private void ResetPos()
    {
        // Places the tile on its spot or back at initPos and re-parents it under the game canvas.
        rectTransform.anchoredPosition = landSpot != null ? landSpot.rectTransform.anchoredPosition : initPos;
        fly = false;
        transform.SetParent(script.canvas, false);
        image.raycastTarget = true;
        moved = false;
        totalMove = Vector3.zero;
    }

    public void SetLock(bool newLock)
    {
        if (newLock)
        {
            locked = true;
            GetComponent<UIElement>().Refresh();
            GetComponent<Button>().interactable = false;
        }
        else
        {
            locked = false;
            GetComponent<UIElement>().Refresh();
        }
    }

    public void SetLandSpot(LandSpot newLandSpot)
    {
        // The old spot is released first so it no longer points at this tile.
        if (landSpot != null)
        {
            landSpot.landedGrabTile = null;
        }

        landSpot = newLandSpot;

        if (landSpot != null)
        {
            // A tile already on the new spot is sent home before this one claims it; in the other
            // order, that tile's release would clear the new claim.
            if (landSpot.landedGrabTile)
            {
                landSpot.landedGrabTile.HardResetPos();
            }

            landSpot.landedGrabTile = this;
            locked = true;
            GetComponent<UIElement>().Refresh();
            GetComponent<Button>().interactable = false;
        }
        else
        {
            locked = false;
            GetComponent<UIElement>().Refresh();
        }

        ResetPos();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!locked)
        {
            // A null claim, made when this side has no free spot, sends the tile home.
            SetLandSpot(script.ClaimLandSpot(symbol));
        }
    }

    public void HardResetPos()
    {
        SetLandSpot(null);
        ResetPos();
    }

    void Start()
    {
        landSpot = null;
        locked = false;
        // Home position used by ResetPos.
        initPos = rectTransform.anchoredPosition;
        fly = false;
        moved = false;
        totalMove = Vector3.zero;
    }

    void Update()
    {

    }
}
