using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the pages of its Canvas, the children by name, over what shows already; the page opened
/// last closes first.
/// </summary>
public class UIManager : SingletonMonoBehaviour<UIManager>
{
    private List<GameObject> openPages = new List<GameObject>();

    public void ShowPage(string name)
    {
        GameObject page = transform.Find(name).gameObject;
        page.SetActive(true);
        // A page opened twice stays one entry, so one ShowPreviousPage closes it.
        if (!openPages.Contains(page))
        {
            openPages.Add(page);
        }
    }

    public void ShowPreviousPage()
    {
        if (openPages.Count > 0)
        {
            openPages[openPages.Count - 1].SetActive(false);
            openPages.RemoveAt(openPages.Count - 1);
        }
    }
}
