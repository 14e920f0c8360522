/*
 * Lists the building types the campaign database grants as permissions, as one prefab entry per
 * building ordered by its sort value and marked active when the save holds that permission. Build
 * charges the building's cost, records it on this window's tile, refreshes the tile and closes the
 * windows.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildWindow : CampainTileWindow
{
    public GameObject buildingPrefab, buildingsList;

    public override void InitWindow()
    {
        base.InitWindow();
        InitBuildings();
    }

    private void InitBuildings()
    {
        var database = CampainMaster.Instance.Database;
        var buildings = database.Permissions.FindAll((x) => x.type == Permission.Type.BUILDING);

        // Clears entries left from an earlier opening; Unity defers Destroy to the end of the
        // frame, so removing by index while counting children still reaches each child.
        for (int i = 0; i < buildingsList.transform.childCount; i++)
        {
            Destroy(buildingsList.transform.GetChild(i).gameObject);
        }

        var save = SaveManager.Instance.GetSave();

        // Sorts ascending by the matching Building's sort field; for example, sorts 3 and 1 give
        // 2, which places the second building first.
        buildings.Sort((x, y) =>
        {
            var xx = database.Buildings.Find(p => p.id == x.id);
            var yy = database.Buildings.Find(p => p.id == y.id);

            return xx.sort - yy.sort;
        });

        foreach (var buildingPermission in buildings)
        {
            var building = database.Buildings.Find(x => x.id == buildingPermission.id);
            var active = save.permissions.Contains(buildingPermission);
            AddBuilding(building, active);
        }
    }

    private void AddBuilding(Building building, bool active)
    {
        var obj = Instantiate(buildingPrefab, buildingsList.transform);
        obj.GetComponent<BuildingControl>().Init(building, this, active);
    }

    public void Build(Building building)
    {
        MusicMaster.Instance.PlaySet("build", 1);
        SaveManager.Instance.SubMoney(building.GetCost());

        // The save's AddBuilding returns tile data that replaces the tile's own, so NewBuilding
        // must be set on that returned object before Refresh.
        campainTile.tileData = SaveManager.Instance.AddBuilding(campainTile.x, campainTile.y, building.type);
        campainTile.tileData.NewBuilding = true;
        campainTile.Refresh(false);

        CampainMaster.Instance.HideWindows();
    }
}
