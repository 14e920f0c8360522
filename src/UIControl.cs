using UnityEngine;

/// <summary>
/// Hides the unit info panel while units are being deployed.
/// </summary>
public class UIControl : MonoBehaviour
{
    public GameObject fightInfo;
    public GameObject UIUnitInfo;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (UnitManager.getInstance().DeployingUnits())
        {
            this.UIUnitInfo.SetActive(false);
        }
        else
        {
            this.UIUnitInfo.SetActive(true);
        }
    }



    internal void showFightInfo()
    {
        this.fightInfo.SetActive(true);
    }
}
