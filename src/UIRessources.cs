/*
 * Read-only properties expose the supply and tools counter texts assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRessources : Singleton<UIRessources>
{
    [SerializeField]
    private Text _supplyCount;

    [SerializeField]
    private Text _toolsCount;

    public Text SupplyCount
    {
        get { return _supplyCount; }
    }

    public Text ToolsCount
    {
        get { return _toolsCount; }
    }

}
