using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// Keeps a marker 150 canvas-scaled pixels above the player's ball on screen and hides the arrow
/// while the player is stopped.
/// </summary>
public class PlayerArrow : MonoBehaviour {
    private float screenScale = 1;

    public Camera mainCamera;
    private GameObject playerObject;    // player object
    private GameObject playerArrow;
    private bool flagPlayerOutRing = false;     // player is out of ring


    void Start() { 
        playerArrow = gameObject.transform.Find("PlayerArrow").gameObject;
        // Canvas scale converts the fixed 150 px offset into screen pixels on different
        // resolutions.
        screenScale = GameObject.Find("CanvasUI").transform.localScale.x;
    }


    void Update() {
        // Searching by tag every frame picks up the player again after it is respawned.
        playerObject = GameObject.FindWithTag(Constants.TagPlayer);
        // Esto pasa cuando no esta en juago, que ya hacemos un early return
        if (playerObject == null) {
            return;
        }

        // Show "Position" element above Player
        Vector3 playerScreenPosition = mainCamera.WorldToScreenPoint(playerObject.transform.position);
        transform.GetComponent<RectTransform>().position = playerScreenPosition + new Vector3(0, 150 * screenScale, 0);

        // player is stopped... use the player's indicator
        if (!flagPlayerOutRing && playerObject.GetComponent<PlayerController>().IsStopped()) {
            // remove character indicator
            flagPlayerOutRing = true;
            playerArrow.SetActive(false);
        } else if (flagPlayerOutRing && !playerObject.GetComponent<PlayerController>().IsStopped()) {
            // show character indicator
            flagPlayerOutRing = false;
            playerArrow.SetActive(true);
        }
    }
}
