/*
 * Drives the look of an upgrade button in three states: released, pressed and unaffordable. While
 * coins are insufficient, press and release both show the dimmed unaffordable look, with red cost
 * text and a darker mask, instead of the pressed one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeButton : MonoBehaviour
{
    public Sprite buttonReleasedImage;
    public Sprite buttonPressedImage;
    
    private bool insufficientCoins = false;

    public void SetInsufficientCoins(bool insufficientCoins) {
        // Repeated calls with the same value return early, so a press in progress is not reset to
        // the released look.
        if (this.insufficientCoins == insufficientCoins) return;
        this.insufficientCoins = insufficientCoins;
        if (insufficientCoins) {
            ShowUnclickableImage();
        } else {
            // Leaving the unaffordable state shows the released look, whatever the touch state.
            ShowReleasedImage();
        }
    }

    public void ButtonPressed() {
        
        // A press never shrinks the button while coins are lacking.
        if (insufficientCoins) {
            ShowUnclickableImage();
        } else {
            ShowPressedImage();
        }
    }

    public void ButtonReleased() {
        if (insufficientCoins) {
            ShowUnclickableImage();
        } else {
            ShowReleasedImage();
        }
    }

    private void ShowReleasedImage() {
        this.gameObject.GetComponent<Image>().sprite = buttonReleasedImage;
        this.transform.localScale = new Vector3(1, 1, 1);
        this.transform.Find("TextCoinNeed").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
        this.transform.Find("Mask").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        
    }
    private void ShowPressedImage() {
        this.gameObject.GetComponent<Image>().sprite = buttonPressedImage;
        this.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        this.transform.Find("TextCoinNeed").GetComponent<TextMeshProUGUI>().color = new Color32(255, 255, 255, 255);
        this.transform.Find("Mask").GetComponent<Image>().color = new Color(0, 0, 0, 0.15f);

    }
    private void ShowUnclickableImage() {
        this.gameObject.GetComponent<Image>().sprite = buttonReleasedImage;
        this.transform.localScale = new Vector3(1, 1, 1);
        // The red cost text and a 0.4-alpha black mask mark the button as unaffordable; the
        // pressed look uses 0.15.
        this.transform.Find("TextCoinNeed").GetComponent<TextMeshProUGUI>().color = new Color32(233, 80, 80, 255);
        this.transform.Find("Mask").GetComponent<Image>().color = new Color(0, 0, 0, 0.4f);
    }
}
