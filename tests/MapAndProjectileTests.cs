/*
 * Opens levels in a built game and exercises the stage map singleton. It covers projectile flight
 * and area hits, picking tiles and actors from screen points, unit searches by radius, type and
 * cone, damage, grid neighbours and the orbit camera. Units are looked up by name from
 * Map.AllUnits, and ScreenPoint gives the pixel at which the main camera sees a world position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zensator.DinoCoding;

public class MapAndProjectileTests
{
    // Sets a serialized field, as the scene does.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    // The main camera's ray taken the other way: the screen point that looks at world.
    static Vector3 ScreenPoint(Vector3 world)
    {
        Transform cam = Camera.main.transform;
        // Rotating the offset by the inverse camera rotation puts it in camera space, where z is
        // the depth along the view.
        Vector3 l = Quaternion.Inverse(cam.rotation) * (world - cam.position);
        float tan = (float)Math.Tan(30 * Mathf.Deg2Rad), w = Screen.width, h = Screen.height;
        // Dividing by depth and by tan 30 degrees maps a 60-degree vertical view to -1..1, and x
        // is also scaled by height over width before both are shifted to pixels. A point straight
        // ahead (l.x = l.y = 0) lands at (w/2, h/2).
        return new Vector3((l.x / l.z / tan * h / w + 1) * w / 2, (l.y / l.z / tan + 1) * h / 2, 0);
    }

    static DcStageGameMap Map => DcStageGameMap.Instance;
    static DcMapUnit Unit(string name) => Map.AllUnits.Single(u => u.name == name);
    static string Names(IEnumerable<DcMapUnit> units) => string.Join(" ", units.Select(u => u.name).OrderBy(n => n));

    [Fact]
    public void ProjectileFliesAtItsSpeedThenHitsLiveUnitsInItsArea()
    {
        GameHost host = TestGame.OpenLevel(2, 1);
        DcMainAvatar avatar = host.Scene.Avatar;
        DcMapUnit rex = Unit("Rex");
        // Firing from the avatar's own transform starts the shot at the avatar. Its HP of 0 makes
        // it a dead unit inside the hit area.
        Set(avatar, "_firePoint", avatar.transform);
        avatar.HP = 0;

        // 3 units at 3 a second; the area holds the Rex, the meat (items read 1e4 HP) and the dead avatar.
        GameObject spark = new GameObject("Spark"), prefab = new GameObject("Shot");
        spark.SetActive(false);
        prefab.SetActive(false);
        Set(prefab.AddComponent<DcProjectile>(), "_hitEffect", spark);
        DcProjectile shot = UnityEngine.Object.Instantiate(prefab).GetComponent<DcProjectile>();
        shot.gameObject.SetActive(true);
        shot.Initialize(avatar, null, rex.Position, 40, 3f, 0, 3.5f);
        host.Wait(0.5f);
        // At 3 units a second, 0.5 s puts the shot 1.5 along z. The Rex, 3 units away, is reached
        // at about 1.0 s, so at 0.9 s the shot is still short of it.
        Assert.Equal(1.5f, shot.Position.z, 2);
        host.Wait(0.4f);
        Assert.Equal(100, rex.HP);

        host.Wait(0.2f);
        // By 1.1 s the hit has landed: 40 damage takes the Rex from 100 to 60 and the meat from
        // 1e4, while the dead avatar stays at 0.
        Assert.Equal((60f, 1e4f - 40, 0f), (rex.HP, Unit("Meat1").State.HP, avatar.HP));
        // Unity's overloaded == reports a destroyed object as null, so the shot is gone after its
        // hit.
        Assert.True(shot == null);
        GameObject effect = Engine.SceneObjects.Single(o => o.name == "Spark(Clone)");
        Assert.Equal((true, rex.Position), (effect.activeSelf, effect.transform.position));
    }

    [Fact]
    public void AMapWithATileMissingLogsTheHole()
    {
        TestGame.OpenLevel(1, 1);
        // With tile (8,8) switched off, turning the map off and on again makes it report the hole
        // by its coordinates.
        Map.GetTileMap(8, 8).gameObject.SetActive(false);
        Map.gameObject.SetActive(false);
        Assert.Contains("8x8", TestGame.Capture(() => Map.gameObject.SetActive(true)));
    }

    [Fact]
    public void PicksTheTileAndTheActorUnderAScreenPoint()
    {
        TestGame.OpenLevel(6, 1);
        Vector3 atRex = ScreenPoint(new Vector3(5, 0.75f, 4));
        Assert.Same(Map.GetTileMap(2, 6), Map.PickTileMap(ScreenPoint(new Vector3(2, 0, 6))));
        Assert.Same(Unit("Rex"), Map.PickActor(atRex));

        // Off the grid, nothing on the ray, or not on the Actor layer: nothing picked.
        Assert.Null(Map.PickTileMap(new Vector3(Screen.width / 2, Screen.height - 1, 0)));
        Assert.Null(Map.PickActor(ScreenPoint(new Vector3(1, 0, 1))));
        Unit("Rex").gameObject.layer = 0;
        Assert.Null(Map.PickActor(atRex));
    }

    [Fact]
    public void SearchUnitsByRangeTypeAndCone()
    {
        TestGame.OpenLevel(6, 1);
        Vector3 meat = new Vector3(4, 0, 4), below = new Vector3(4, 0, 2);
        // Radius 1.5 around the meat's tile reaches the egg and the Rex, but radius 1 reaches only
        // the meat. The Item filter drops the Rex.
        Assert.Equal("EggDestroy1 Meat1 Rex", Names(Map.SearchUnits(meat, 1.5f)));
        Assert.Equal("Meat1", Names(Map.SearchUnits(meat, 1f)));
        Assert.Equal("EggDestroy1 Meat1", Names(Map.SearchUnits(meat, 1.5f, eMapUnitType.Item)));
        Assert.Equal("Faki", Names(Map.SearchUnits(new Vector3(8, 0, 4), 0.5f)));

        // From (4,0,2) facing +z, 60 degrees wide: the egg on (1,0,4) is 56 degrees off; nothing behind.
        Assert.Equal("EggDestroy1 Meat1", Names(Map.SearchUnits(below, 5, eMapUnitType.Item, Vector3.forward, 60)));
        Assert.Empty(Map.SearchUnits(below, 5, eMapUnitType.Item, Vector3.back, 60));

        Unit("Rex").HP = 0;
        // With 0 HP the Rex drops out of the same search.
        Assert.Equal("EggDestroy1 Meat1", Names(Map.SearchUnits(meat, 1.5f)));
    }

    [Fact]
    public void NearestUnitIsTheClosestSearchUnitTheFirst()
    {
        TestGame.OpenLevel(6, 1);
        Vector3 center = new Vector3(2.4f, 0, 4);
        // From x 2.4, the egg on x 1 is 1.4 away and the meat on x 4 is 1.6 away.
        // SearchNearestUnit takes the egg, while SearchUnit answers the meat as its first match.
        Assert.Same(Unit("EggDestroy1"), Map.SearchNearestUnit(center, 5, eMapUnitType.Item));
        Assert.Same(Unit("Meat1"), Map.SearchUnit(center, 5, eMapUnitType.Item));
        Assert.Null(Map.SearchNearestUnit(center, 0.5f, eMapUnitType.Item));
    }

    [Fact]
    public void DamageReachesOnlyALiveTarget()
    {
        TestGame.OpenLevel(6, 1);
        DcMapUnit rex = Unit("Rex");
        Map.DamageToActor(rex, 30, eDamageType.Direct);
        Assert.Equal(70, rex.HP);
        rex.HP = 0;
        Map.DamageToActor(rex, 30, eDamageType.Direct);
        Assert.Equal(0, rex.HP);
        // A null target must return without throwing.
        Map.DamageToActor(null, 30, eDamageType.Direct);
    }

    [Fact]
    public void NeighboursAndTileStatesAnswerFromTheGrid()
    {
        TestGame.OpenLevel(6, 1);
        Vector3 start = new Vector3(8, 0, 4);
        Assert.Same(Map.GetTileMap(8, 5), Map.GetNeighborTile(start, eMoveDirection.Up));
        Assert.Same(Map.GetTileMap(8, 3), Map.GetNeighborTile(start, eMoveDirection.Down));
        // Left of (8,4) is a fire tile, while right and no direction both answer None.
        Assert.Equal(eTileMapType.Fire, Map.GetNeighborTileType(start, eMoveDirection.Left));
        Assert.Equal(eTileMapType.None, Map.GetNeighborTileType(start, eMoveDirection.Right));
        Assert.Equal(eTileMapType.None, Map.GetNeighborTileType(start, eMoveDirection.None));

        Assert.Equal(eTileState.Path, Map.GetMapState(6, 4));
        Assert.Equal(eTileState.Empty, Map.GetMapState(7, 4));
    }

    [Fact]
    public void CameraOrbitsAndZoomsWithinLimitsButNotOverUI()
    {
        GameHost host = TestGame.Start();
        Transform cam = host.Scene.CameraController.transform;
        Func<double> distance = () => Math.Round(Vector3.Distance(cam.position, new Vector3(4, 0, 4)), 2);
        Vector3 before = cam.position;
        EventSystem.current.pointerOverUI = true;
        host.Drag(100, 100);
        host.Run("scroll 5");
        Assert.Equal(before, cam.position);

        EventSystem.current.pointerOverUI = false;
        host.Drag(100, 0);
        // A horizontal drag of 100 leaves the camera at pitch 45 and yaw 15.
        Assert.Equal((45.0, 15.0), (Math.Round(cam.eulerAngles.x), Math.Round(cam.eulerAngles.y)));
        host.Drag(0, -1000);
        // Large drags either way clamp the pitch to 80 and 10 degrees, and the orbit keeps 12
        // units from (4,0,4).
        Assert.Equal(80, cam.eulerAngles.x, 1);
        host.Drag(0, 1000);
        Assert.Equal(10, cam.eulerAngles.x, 1);
        Assert.Equal(12, distance());

        host.Run("scroll 5");
        // A scroll of 5 moves the camera in by 1, from 12 to 11. A scroll of 100 clamps the
        // distance at 6, and -100 clamps it at 16.
        Assert.Equal(11, distance());
        host.Run("scroll 100");
        Assert.Equal(6, distance());
        host.Run("scroll -100");
        Assert.Equal(16, distance());
    }
}
