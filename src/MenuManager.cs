using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map on the menu: its lands, all under one parent, and the city.
/// </summary>
public class MenuManager : SingletonMonoBehaviour<MenuManager>
{
    public List<GameObject> listLand;
    public GameObject city;
}
