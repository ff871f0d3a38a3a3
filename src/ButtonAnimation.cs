/*
 * Swaps the button's sprite, scale and Mask tint between a pressed look and a released look. When
 * a "Collider" child exists, its scale is counter-adjusted so it keeps its size while the button
 * shrinks.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ButtonAnimation : MonoBehaviour
{
    public Sprite buttonReleasedImage;
    public Sprite buttonPressedImage;

    public void ButtonPressed() {
        this.gameObject.GetComponent<Image>().sprite = buttonPressedImage;
        this.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        this.transform.Find("Mask").GetComponent<Image>().color = new Color(0, 0, 0, 0.15f);
        scaleCollider();
    }

    public void ButtonReleased() {
        this.gameObject.GetComponent<Image>().sprite = buttonReleasedImage;
        this.transform.localScale = new Vector3(1, 1, 1);
        this.transform.Find("Mask").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        restCollider();
    }

    private void scaleCollider() {
        if (transform.Find("Collider") != null) {
            // Inverts the button's current scale, so this must run after localScale is set: at 0.9
            // the child gets about 1.111, and 0.9 × 1.111 ≈ 1 keeps its world size unchanged.
            transform.Find("Collider").localScale = new Vector3(1 / transform.localScale.x, 1 / transform.localScale.y, 1 / transform.localScale.z);
        }
    }

    private void restCollider() {
        if (transform.Find("Collider") != null) {
            transform.Find("Collider").localScale = new Vector3(1, 1, 1);
        }
    }
}
