/*
 * Steps LocalizerResource's current language forward or back through the LocalizerLanguage values,
 * wrapping at both ends. SelectLang then passes the chosen index to GameManagerScript and raises
 * OnLanguageSelected.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LanguageSelectionMenuScript : MonoBehaviour
{

    public bool SelectEnglishOnStart = true;

    int CurrentLangIndex = 0;
    int Length;

    public UnityEvent OnLanguageSelected;

    public UnityEvent onLanguageChange;

    // Start is called before the first frame update
    void Start()
    {
        if (SelectEnglishOnStart == true)
        {
            LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.English;
        }
        // The wrap treats the values as indices 0..Length-1 and casts them straight back to the
        // enum.
        Length = System.Enum.GetValues(typeof(LocalizerLanguage.Enum)).Length;
    }

    public void SelectNextLang()
    {
        // Reads the live language rather than a stored index, so changes made elsewhere are
        // respected. With three values, index 2 steps to 3 and wraps to 0.
        int CurrentLangIndex = (int)LocalizerResource.Instance.CurrentLanguage;
        CurrentLangIndex++;
        if (CurrentLangIndex >= Length)
        {
            CurrentLangIndex = 0;
        }
        // Listeners run before CurrentLanguage is updated, so they still see the old language.
        onLanguageChange?.Invoke();
        LocalizerResource.Instance.CurrentLanguage = (LocalizerLanguage.Enum)CurrentLangIndex;
    }

    public void SelectPrevLang()
    {
        int CurrentLangIndex = (int)LocalizerResource.Instance.CurrentLanguage;
        CurrentLangIndex--;
        if(CurrentLangIndex < 0)
        {
            CurrentLangIndex = Length - 1;
        }
        onLanguageChange?.Invoke();
        LocalizerResource.Instance.CurrentLanguage = (LocalizerLanguage.Enum)CurrentLangIndex;
    }

    public void SelectLang()
    {
        GameManagerScript.Instance.SelectLanguage((int)LocalizerResource.Instance.CurrentLanguage);
        OnLanguageSelected?.Invoke();
    }
}
