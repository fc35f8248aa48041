/*
 * Closes the language panel and shows this object's label text as the menu's current language.
 */
using UnityEngine;

public class ChangeLanguage : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    public void ChooseLanguage()
    {
        MenuControl.Menu.KhungLanguage.SetActive(false);
        MenuControl.Menu.LabelCurrentLanguage.text = base.GetComponent<UILabel>().text;
    }

    public int IDLanguage;
}
