/*
 * Runs each tool on the shipped zone data and checks what it rewrites: hole flags from id grids,
 * connected-zone lists, prefab ids from meshes, case ids and sides, slot cases kept one per
 * connection mask, the editor zone layout and cleared progress. Every test starts with Launch,
 * edits Sg's zones or slotCases in place, then calls the tool.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level-design tools the editor's context menu runs on the scene's SceneGenerator.</summary>
public class ToolsTests : Harness
{
    [Fact]
    public void UpdateHolesReproducesTheShippedHolesAndClosesAWalledHole()
    {
        Launch();
        // Holes flattens every hole of every zone into one string, so a whole-map comparison fits
        // in one assert.
        string Holes() => string.Join(";", Sg.zones.SelectMany(z => z.holesMap).SelectMany(r => r.holes)
            .Select(h => $"{h.upLeft},{h.upRight},{h.type}"));
        string shipped = Holes();
        // On unedited data UpdateHoles must give back exactly the shipped flags and types.
        Sg.UpdateHoles();
        Assert.Equal(shipped, Holes());

        // Ids of 1 in columns 1 and 2 of rows 0 and 1 of zone 0 close that zone's first hole, with
        // both up flags false.
        foreach (int row in new[] { 0, 1 })
            for (int col = 1; col <= 2; col++)
                Sg.zones[0].ids[row].ids[col] = 1;
        Sg.UpdateHoles();
        HoleData hole = Sg.zones[0].holesMap[0].holes[0];
        Assert.Equal((false, false, HoleType.CLOSED), (hole.upLeft, hole.upRight, hole.type));
    }

    [Fact]
    public void UpdateConnectedZonesListsZonesWhoseBottomRowMatchesButNoTutorialZone()
    {
        Launch();
        // One changed id in row 11 of zone 5 drops zone 5 from zone 28's list, which must then be
        // exactly zones 0 to 26 without 5.
        Sg.zones[5].ids[11].ids[3] = 1;
        Sg.UpdateConnectedZones();
        Assert.Equal(Enumerable.Range(0, 27).Where(z => z != 5), Sg.zones[28].connectedZones);
    }

    [Fact]
    public void UpdatePrefabIDMatchesMeshesSkipsInstancesAndFallsBackToTheWall()
    {
        Launch();
        // The expected prefab ids are 2 for the case given piece 2's mesh, 4 for the other shipped
        // case, and 1 kept on the added case whose mesh name ends in Instance.
        var mesh = new Mesh { name = "ramp" };
        Sg.piecePrefabs[2].mesh = mesh;
        Sg.slotCases[0].mesh = mesh;
        Sg.slotCases.Add(new SlotCase { id = 2, prefabID = 1, mesh = new Mesh { name = "ramp Instance" } });
        var log = new StringWriter();
        // Console output is captured so CheckMeshInstance's log line can be asserted. It is then
        // sent back to standard output with AutoFlush.
        Console.SetOut(log);
        Sg.UpdatePrefabID();
        Sg.CheckMeshInstance();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Equal(new[] { 2, 4, 1 }, Sg.slotCases.Select(c => c.prefabID));
        Assert.Contains("CASO con Instance encontrado:2", log.ToString());
    }

    [Fact]
    public void UpdateIdsRenumbersCasesByPosition()
    {
        Launch();
        // After reversal, UpdateIDS numbers the cases 0 and 1 by position, and the WALL case now
        // comes first.
        Sg.slotCases.Reverse();
        Sg.UpdateIDS();
        Assert.Equal(new[] { 0, 1 }, Sg.slotCases.Select(c => c.id));
        Assert.Equal(SlotType.WALL, Sg.slotCases[0].type);
    }

    [Fact]
    public void SidesFollowRowAndColumnParityAndTheLastUseDecides()
    {
        Launch();
        // Sides follow row and column parity: (0,0) UP_LEFT, (0,1) DOWN_RIGHT, (1,0) UP_RIGHT,
        // (1,1) DOWN_LEFT.
        Assert.Equal(new[] { HoleSide.UP_LEFT, HoleSide.DOWN_RIGHT, HoleSide.UP_RIGHT, HoleSide.DOWN_LEFT },
            new[] { Sg.GetSide(0, 0), Sg.GetSide(0, 1), Sg.GetSide(1, 0), Sg.GetSide(1, 1) });
        Sg.RecalculateSide();
        Assert.Equal((HoleSide.DOWN_LEFT, HoleSide.DOWN_RIGHT), (Sg.slotCases[0].side, Sg.slotCases[1].side));
    }

    [Fact]
    public void AddOrUpdateSlotKeepsOneCasePerMaskAndUpdateCurrentZoneCasesUsesIt()
    {
        Launch();
        Sg.currentZone = 0;
        // A neighbour id of -1 gives cell (1,1) an UP_LEFT connection and -2 does not. An id of 1
        // gives LEFT and RIGHT but not DOUBLE_LEFT.
        Sg.zones[0].ids[0].ids[0] = -1;
        Assert.True(Sg.GetConnections(1, 1).HasFlag(Connection.UP_LEFT));
        Sg.zones[0].ids[0].ids[0] = -2;
        Assert.False(Sg.GetConnections(1, 1).HasFlag(Connection.UP_LEFT));
        Sg.zones[0].ids[0].ids[0] = 1;
        Connection c = Sg.GetConnections(1, 1);
        Assert.True(c.HasFlag(Connection.LEFT) && c.HasFlag(Connection.RIGHT) && !c.HasFlag(Connection.DOUBLE_LEFT));

        // The first call adds case 2 with mask c and side DOWN_LEFT. A second call with the same
        // mask only updates the rotation, so the count stays 3.
        Sg.AddOrUpdateSlot(SlotType.FREE, 1, 1, new Vector3(0, 90, 0), null);
        Assert.Equal(3, Sg.slotCases.Count);
        SlotCase added = Sg.slotCases[2];
        Assert.Equal((2, c, false, HoleSide.DOWN_LEFT), (added.id, added.connections, added.isRamp, added.side));
        Sg.AddOrUpdateSlot(SlotType.FREE, 1, 1, new Vector3(0, 180, 0), null);
        Assert.Equal(3, Sg.slotCases.Count);
        Assert.Equal(180, added.rotation.y);

        // An id of -1 at (1,1) is replaced by 2, the id of the case whose mask matches that cell.
        Sg.zones[0].ids[1].ids[1] = -1;
        Sg.UpdateCurrentZoneCases();
        Assert.Equal(2, Sg.zones[0].ids[1].ids[1]);
    }

    [Fact]
    public void CreateZoneForEditorLaysOutTheCurrentZoneAndReplacesTheLastOne()
    {
        Launch();
        Sg.currentZone = 27;
        Sg.CreateZoneForEditor();
        Transform first = Sg.lastZone;
        // The zone expects 120 * 2 + 6 children, and its first child at (-4.5, -31, 0) is compared
        // through the formatted vectors.
        Assert.Equal(120 * 2 + 6, first.childCount);
        Assert.Equal(new Vector3(-4.5f, -31, 0).ToString(), first.GetChild(0).position.ToString());
        Sg.CreateZoneForEditor();
        // The second call destroys the previous lastZone, which Unity's object-to-bool conversion
        // then reports as false.
        Assert.False(first);
        Assert.True(Sg.lastZone);
    }

    [Fact]
    public void DeletePPrefsForgetsAllProgress()
    {
        Launch(level: 3);
        // DeletePPrefs removes both the lvl and the tutorial keys.
        Gc.DeletePPrefs();
        Assert.False(PlayerPrefs.HasKey("lvl"));
        Assert.False(PlayerPrefs.HasKey("tutorial"));
    }
}
