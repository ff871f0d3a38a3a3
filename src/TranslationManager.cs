/*
 * Chooses the UI language at startup: it uses the language saved in Settings, or auto-detects one
 * and saves it, then has the UIController repaint its text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ZentaBex;

public class TranslationManager : MonoBehaviour {
    public UIController uIController;

    private TranslationService translationService = TranslationService.Instance;

    void Start() {
        
        string lang =    Settings.LoadString(Constants.SettingsCurrentLanguage, "");
        if (lang != "") {
            TranslationService.SetLocale(lang);
            uIController.RepaintText();
        } else {
            // set at the beginning according to locale
            TranslationService.AutoDetectLocale();

            // Saving the detected locale means later launches take the saved-language branch.
            Settings.Save(Constants.SettingsCurrentLanguage, TranslationService.GetLocale());
            uIController.RepaintText();
        }
    }
}
