/*
 * Shows the next unit waiting to be deployed, with its prefab name, an icon looked up by its type,
 * and a health bar and text, plus how many units remain. It refreshes every frame and hides itself
 * once UnitManager reports no deployment in progress. Awake stores a static instance for
 * getInstance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeployHUD : MonoBehaviour
{
    private UnitManager unitManager;
    public GameObject UnitRender;
    public Text LeftUnit;
    public Image icon;
    static DeployHUD instance;
    public Image health;
    public Text healthText;
    public void Awake()
    {
        instance = this;
    }

    public static DeployHUD getInstance()
    {
        return instance;
    }

    void Start()
    {
        unitManager = UnitManager.getInstance();
    }

    // Update is called once per frame
    void Update()
    {
        Show();
    }

    internal void Show()
    {
        if (unitManager != null && unitManager.DeployingUnits())
        {
            var units = unitManager.Units.ToArray();
            // Indexing [0] assumes Units is non-empty whenever DeployingUnits is true.
            var unit = units[0];
            UnitRender.GetComponent<Text>().text = unit.UnitPrefab.name;
            LeftUnit.text = units.Length.ToString();
            // Find gives null when no entry matches the type, which selects the default icon.
            Database.DeployIcon icon = Database.Instance.deployIcons.Find(x => x.unitType == unit.type);
            if (icon != null)
            {
                this.icon.sprite = icon.icon;
            }
            else
            {
                this.icon.sprite = Database.Instance.deployIconDefault;
            }

            health.fillAmount = unit.UnitState.health / unit.UnitPrefab.health;
            healthText.text = unit.UnitState.health.ToString() + " / " + unit.UnitPrefab.health.ToString();
        }
        else
        {
            // Unity stops calling Update on an inactive object, so this panel does not reappear on
            // its own.
            gameObject.SetActive(false);
        }
    }
}
