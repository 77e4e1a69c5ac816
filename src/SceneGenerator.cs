/*
 * Builds a vertically stacked level from zone templates. A ZoneData holds rows of ten ids into
 * slotCases and a hole map with four holes per pair of rows. CreateZoneForGame stacks the next
 * zone above height, decides lava, recycles old pooled objects, and spawns pieces, side walls and
 * bounce objects. It then calls ConfigureHole for each hole, which spawns at most one pickup or
 * artifact and records the hole in holesInGame. The height, lastZoneID, the lava counters and
 * poolLists carry over from one call to the next. The context-menu methods and the currentZone
 * helpers rebuild the derived slot, hole and connection data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SceneGenerator : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the generator that woke last. CreateZoneForGame reads its lava and side
    /// meshes through this field.
    /// </summary>
    public static SceneGenerator instance;
    [SerializeField]
    public List<PieceDataGeneratorHelper> helperPiecesList;
    [SerializeField]
    public List<PieceDataGeneratorHelper> helperPiecesList2;
    /// <summary>
    /// Catalogue of slot cases. Zone rows store indexes into this list, and UpdateIDS keeps each
    /// case's id equal to its index, which UpdateCurrentZoneCases relies on when it writes sc.id
    /// back into a row.
    /// </summary>
    [SerializeField]
    public List<SlotCase> slotCases;
    /// <summary>
    /// Zone templates. Several methods index this list by zone.id or by a stored zone id, so each
    /// zone's id must equal its position in the list.
    /// </summary>
    [SerializeField]
    public List<ZoneData> zones;
    public bool up;
    public int lastLavaHeight = -20;
    public GameObject helperPiecePrefab;
    public GameObject floorPrefab;

    public Mesh floorNormalMesh;
    public Mesh[] lavaFloorMeshes;

    public Mesh floorWayNormalMesh;
    public Mesh[] lavaFloorWayMeshes;

    public Mesh[] sideMeshes;

    public GameObject circularHelperPrefab;

    public GameObject coinPrefab;
    public GameObject piecePrefab;
    public GameObject checkPointPrefab;
    public GameObject slowWallPrefab;
    public GameObject teleportPrefab;
    public GameObject switchPrefab;
    public GameObject switchOnPrefab;
    public GameObject sideWallPrefab;
    public GameObject lanzaBolasPrefab;
    public GameObject rebotarPrefab;
    public GameObject invinciblePrefab;
    public GameObject tpToPastPrefab;
    public LayerMask lightOffLayer;
    public LayerMask lightOnLayer;
    //Editor Tile
    public int sizeY;
    public Transform lastTerrain;
    public Transform lastZone;
    public Color wallColor;
    public Color freeColor;
    public Mesh[] meshes;
    /// <summary>
    /// Index of the zone that CreateZoneForEditor, GetConnections, IsFreeInCurrentZone and the
    /// slot-editing methods work on. Gameplay generation uses lastZoneID instead.
    /// </summary>
    public int currentZone;

    /// <summary>
    /// World y of the top row generated so far. Each CreateZoneForGame adds the zone's row count
    /// before spawning, so row i of the new zone lands at height minus i.
    /// </summary>
    public int height;
    /// <summary>
    /// Index into zones of the zone generated most recently. The next random zone is drawn from its
    /// connectedZones.
    /// </summary>
    public int lastZoneID;


    [SerializeField]
    public List<PieceMesh> piecesMeshes;

    /// <summary>
    /// Every hole created since Start, across all zones. The start-position search and
    /// ConfigureHoles read it.
    /// </summary>
    public List<GameHoleData> holesInGame;
    public List<ArtifactProbability> artifactProbs;

    /// <summary>
    /// Looked up by position through SlotCase.prefabID, while UpdatePrefabID copies the entry's id
    /// field. Each entry's id must therefore match its index.
    /// </summary>
    public List<PrefabByPiece> piecePrefabs;

    [SerializeField]
    public List<TextureByArtifactType> texByArtifactList;
    [SerializeField]
    public List<TextureByPickUpType> texByPickupList;

    public Texture2D floorTexForEditor;
    public GUISkin skin;

    /// <summary>
    /// One entry per generated zone, newest first. CreateZoneForGame keeps at most three and
    /// recycles the items of the oldest before inserting a fourth.
    /// </summary>
    [SerializeField]
    public List<PoolList> poolLists;

    /// <summary>
    /// Pooled objects, such as quest helpers, that are recycled by height rather than by zone: they
    /// go once they fall more than 45 units below the current top.
    /// </summary>
    public List<PoolData> toRecicleItems;

    /// <summary>
    /// Counts lava-free zones since the last lava section began. A new section needs this to be
    /// above two.
    /// </summary>
    public int withoutLava = 0;
    bool isLava;
    /// <summary>
    /// Lava flags for the zone being created. isFirstLava marks the first of the two lava zones and
    /// isLastLava the second; both are cleared at the start of every CreateZoneForGame.
    /// </summary>
    bool isFirstLava;
    bool isLastLava;
    /// <summary>
    /// 1 while a lava section is open, 0 otherwise. It never exceeds 1, because a section always
    /// spans exactly two zones.
    /// </summary>
    public int lavaZonesCount;
    /// <summary>
    /// Set from the previous zone's top hole row just before the next zone is chosen: whether its
    /// leftmost hole is open at upper left and its rightmost hole at upper right.
    /// </summary>
    public bool lastHoleLeft;
    public bool lastHoleRight;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    public void Start()
    {
        // Resets per-run state before any zone exists. A height of 0 makes the first
        // CreateZoneForGame call treat its zone as the starting zone and place the player there.
        poolLists = new List<PoolList>();

        height = 0;
        holesInGame = new List<GameHoleData>();
        toRecicleItems = new List<PoolData>();
        // The tutorial stacks the fixed zones 27, 28 and 29 upward in that order. Otherwise the
        // first of two zones is drawn uniformly from ids 0 to 24 and the second from the first's
        // connectedZones.
        if (GameController.instance.tutorialEnabled)
        {
            CreateZoneForGame(27);
            CreateZoneForGame(28);
            CreateZoneForGame(29);
            
        }
        else
        {


            CreateZoneForGame();
            CreateZoneForGame();
        }
    }

    [ContextMenu("UpdateIDS")]
    public void UpdateIDS()
    {
        // Renumbers every case to its list index. This must hold after cases are inserted or
        // removed, because zone rows, UpdateCurrentZoneCases and AddOrUpdateSlot all treat a case
        // id as an index into slotCases.
        int i = 0;
        foreach (SlotCase sl in slotCases)
        {
            sl.id = i;
            i++;
        }
    }

    [ContextMenu("CheckMeshInstance")]
    public void CheckMeshInstance()
    {
        // Logs the id of every case whose mesh name contains "Instance". These are the cases
        // UpdatePrefabID cannot resolve and skips.
        foreach (SlotCase sc in slotCases)
        {
            if (sc.mesh != null && sc.mesh.name.Contains("Instance"))
            {
                Debug.Log("CASO con Instance encontrado:" + sc.id);
            }
        }
    }

    [ContextMenu("UpdatePrefabID")]
    public void UpdatePrefabID()
    {

        // A case with a mesh takes the id of the first piecePrefabs entry that shares its mesh. If
        // no entry shares it, Find returns null and reading id throws. Cases whose mesh name
        // contains "Instance" keep their old prefabID.
        foreach (SlotCase caso in slotCases)
        {
            if (caso.mesh != null)
            {
                if (caso.mesh.name.Contains("Instance"))
                {
                    Debug.LogWarning("ERROR: NO se ha podido resolver caso." + caso.id);
                    continue;
                }
                caso.prefabID = piecePrefabs.Find(p => (p.mesh == caso.mesh)).id;
            }
            else
            {
                caso.prefabID = 4; //Prefab de pared
            }
        }
    }

    [ContextMenu("UpdateHoles")]
    public void UpdateHoles()
    {
        foreach (ZoneData zone in zones)
        {
            // Each hole comes from a two-by-two block of slots. Hole row i covers slot rows 2i and
            // 2i+1, and hole column j covers slot columns 2j+1 and 2j+2, so slot columns 0 and 9
            // never feed a hole. For i = 1, j = 3 the block is rows 2–3, columns 7–8. The ids list
            // must hold at least twice as many rows as holesMap.
            for (int i = 0; i < zones[zone.id].holesMap.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    int fixJ = j * 2 + 1;
                    int fixI = i * 2;
                    int haveEmpty = 0;
                    zones[zone.id].holesMap[i].holes[j].upRight = false;
                    zones[zone.id].holesMap[i].holes[j].upLeft = false;
                    // upLeft and upRight look only at the upper row of the block. The lower row
                    // counts toward haveEmpty and nothing else.
                    if (slotCases[zones[zone.id].ids[fixI].ids[fixJ]].type == SlotType.FREE)
                    {

                        zones[zone.id].holesMap[i].holes[j].upLeft = true;
                        haveEmpty++;

                    }

                    if (slotCases[zones[zone.id].ids[fixI].ids[fixJ + 1]].type == SlotType.FREE)
                    {
                        zones[zone.id].holesMap[i].holes[j].upRight = true;

                        haveEmpty++;
                    }
                    if (slotCases[zones[zone.id].ids[fixI + 1].ids[fixJ]].type == SlotType.FREE)
                    {

                        haveEmpty++;

                    }

                    if (slotCases[zones[zone.id].ids[fixI + 1].ids[fixJ + 1]].type == SlotType.FREE)
                    {

                        haveEmpty++;
                    }

                    // A hole is OPENED when any of its four slots is free, and CLOSED only when
                    // all four are walls.
                    if (haveEmpty > 0)
                    {
                        zones[zone.id].holesMap[i].holes[j].type = HoleType.OPENED;
                    }
                    else
                    {
                        zones[zone.id].holesMap[i].holes[j].type = HoleType.CLOSED;
                    }
                }
            }
        }
    }

    [ContextMenu("RecalculateSide")]
    public void RecalculateSide()
    {
        // Rewrites the side of the case that each cell points to, passing the row index first.
        // Cells that share one case overwrite each other's result, so the last cell visited
        // decides. Every row is read as ten ids.
        foreach (ZoneData zone in zones)
        {

            for (int i = 0; i < zones[zone.id].ids.Count; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    SlotCase auxC = slotCases[zones[zone.id].ids[i].ids[j]];
                    auxC.side = GetSide(i, j);
                }
            }
        }
    }

    /// <summary>
    /// Maps the parity of a cell to a side; the row (y) comes before the column (x). Even column
    /// and even row give UP_LEFT, odd column and even row DOWN_RIGHT, even column and odd row
    /// UP_RIGHT, odd column and odd row DOWN_LEFT. The four parity pairs never overlap, so exactly
    /// one branch applies. GetSide(3, 4) has column 4 even and row 3 odd, so it returns UP_RIGHT.
    /// </summary>
    public HoleSide GetSide(int y, int x)
    {
        HoleSide side = HoleSide.DOWN_LEFT;
        if (x % 2 == 0)
        {
            if (y % 2 == 0)
            {
                side = HoleSide.UP_LEFT;
            }
        }
        else if (x % 2 != 0)
        {
            if (y % 2 == 0)
            {
                side = HoleSide.DOWN_RIGHT;
            }
        }
        if (x % 2 == 0)
        {
            if (y % 2 != 0)
            {
                side = HoleSide.UP_RIGHT;
            }
        }
        if (x % 2 != 0)
        {
            if (y % 2 != 0)
            {
                side = HoleSide.DOWN_LEFT;
            }
        }

        return side;
    }

    /// <summary>
    /// Encodes which cells at fixed offsets up to two steps from (x, y) are free in currentZone,
    /// one flag per offset, as IsFreeInCurrentZone reports them. Cells outside the ten columns or
    /// the zone's rows count as not free, so a cell at x = 0 gets no flag with a negative x offset.
    /// The cell itself is not tested, and the mask is later compared exactly against
    /// SlotCase.connections.
    /// </summary>
    public Connection GetConnections(int x, int y)
    {
        Connection currentConnection = Connection.NONE;

        if (IsFreeInCurrentZone(x - 1, y))
            currentConnection = currentConnection | Connection.LEFT;
        if (IsFreeInCurrentZone(x - 2, y))
            currentConnection = currentConnection | Connection.DOUBLE_LEFT;

        if (IsFreeInCurrentZone(x - 1, y - 1))
            currentConnection = currentConnection | Connection.UP_LEFT;
        if (IsFreeInCurrentZone(x - 2, y - 2))
            currentConnection = currentConnection | Connection.UP_LEFT_DOUBLE;

        if (IsFreeInCurrentZone(x, y + 1))
            currentConnection = currentConnection | Connection.UP_CENTER;
        if (IsFreeInCurrentZone(x, y + 2))
            currentConnection = currentConnection | Connection.DOUBLE_UP;

        if (IsFreeInCurrentZone(x + 1, y - 1))
            currentConnection = currentConnection | Connection.UP_RIGHT;
        if (IsFreeInCurrentZone(x + 2, y - 2))
            currentConnection = currentConnection | Connection.UP_RIGHT_DOUBLE;

        if (IsFreeInCurrentZone(x + 1, y))
            currentConnection = currentConnection | Connection.RIGHT;
        if (IsFreeInCurrentZone(x + 2, y))
            currentConnection = currentConnection | Connection.DOUBLE_RIGHT;

        if (IsFreeInCurrentZone(x + 1, y + 1))
            currentConnection = currentConnection | Connection.DOWN_RIGHT;
        if (IsFreeInCurrentZone(x + 2, y + 2))
            currentConnection = currentConnection | Connection.DOWN_RIGHT_DOUBLE;

        if (IsFreeInCurrentZone(x, y - 1))
            currentConnection = currentConnection | Connection.DOWN_CENTER;
        if (IsFreeInCurrentZone(x, y - 2))
            currentConnection = currentConnection | Connection.DOUBLE_DOWN;

        if (IsFreeInCurrentZone(x - 1, y + 1))
            currentConnection = currentConnection | Connection.DOWN_LEFT;
        if (IsFreeInCurrentZone(x - 2, y + 2))
            currentConnection = currentConnection | Connection.DOWN_LEFT_DOUBLE;


        // These last eight checks cover knight-move offsets: one step along one axis and two along
        // the other.
        if (IsFreeInCurrentZone(x - 2, y - 1))
            currentConnection = currentConnection | Connection.DOUBLE_LEFT_DOWN;
        if (IsFreeInCurrentZone(x - 2, y + 1))
            currentConnection = currentConnection | Connection.DOUBLE_LEFT_UP;
        if (IsFreeInCurrentZone(x - 1, y + 2))
            currentConnection = currentConnection | Connection.DOUBLE_UP_LEFT;
        if (IsFreeInCurrentZone(x + 1, y + 2))
            currentConnection = currentConnection | Connection.DOUBLE_UP_RIGHT;
        if (IsFreeInCurrentZone(x + 2, y + 1))
            currentConnection = currentConnection | Connection.DOUBLE_RIGHT_UP;
        if (IsFreeInCurrentZone(x + 2, y - 1))
            currentConnection = currentConnection | Connection.DOUBLE_RIGHT_DOWN;
        if (IsFreeInCurrentZone(x + 1, y - 2))
            currentConnection = currentConnection | Connection.DOUBLE_DOWN_RIGHT;
        if (IsFreeInCurrentZone(x - 1, y - 2))
            currentConnection = currentConnection | Connection.DOUBLE_DOWN_LEFT;

        return currentConnection;
    }

    public void CreateZoneForEditor()
    {
        // Builds a preview of currentZone in the scene, destroying any earlier preview first. Each
        // cell gets a piece and a floor at x = column − 4.5, covering −4.5 to 4.5, and y = −20
        // minus the row index, so row 0 is the highest.
        if (lastZone != null)
        {
            DestroyImmediate(lastZone.gameObject);
        }

        GameObject zone = new GameObject();
        zone.name = "Zone";

        lastZone = zone.transform;
        float fixY = -20;

        for (int i = zones[currentZone].ids.Count - 1; i >= 0; i--)
        {

            for (int j = 0; j < 10; j++)
            {
                GameObject auxGo = Instantiate(piecePrefab, zone.transform);
                int idSlot = zones[currentZone].ids[i].ids[j];
                // Negative ids act as free or wall markers in IsFreeInCurrentZone; for display
                // they fall back to case 0.
                if (idSlot < 0)
                {
                    idSlot = 0;
                }
                SlotCase scAux = slotCases[idSlot];

                auxGo.transform.localPosition = new Vector3(j - 4.5f, fixY - i, 0);

                GameObject auxP = (Instantiate(floorPrefab, zone.transform));
                auxP.transform.localPosition = new Vector3(j - 4.5f, fixY - i, 0);
                if (scAux.type == SlotType.FREE)
                {
                    auxP.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
                }
                else
                {
                    auxP.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = true;
                }

                // Picks one of four rotations from the parity of column and row, the same pattern
                // GetSide uses. The two if/else pairs never both fire, because the first handles
                // only even rows and the second only odd rows.
                if (j % 2 == 0 && i % 2 == 0)
                {
                    auxP.transform.eulerAngles = new Vector3(270, 0, 0);
                }
                else
                {
                    if (j % 2 != 0 && i % 2 == 0)
                    {
                        auxP.transform.eulerAngles = new Vector3(0, 270, 90);
                    }
                }
                if (j % 2 == 0 && i % 2 != 0)
                {
                    auxP.transform.eulerAngles = new Vector3(0, 90, 270);
                }
                else
                {
                    if (j % 2 != 0 && i % 2 != 0)
                    {
                        auxP.transform.eulerAngles = new Vector3(90, 180, 0);
                    }
                }

                // Passes false where CreateZoneForGame passes its three lava flags.
                auxGo.GetComponent<PieceBehaviour>().Init(j, i, zones[currentZone], scAux.type, scAux, false, false, false);

            }
            // Places one side wall per pair of rows, half a unit below the even row.
            if (i % 2 == 0)
            {
                Instantiate(sideWallPrefab, new Vector3(0, fixY - i - 0.5f, 0), sideWallPrefab.transform.rotation, zone.transform);
            }
        }

    }

    /// <summary>
    /// Objects listed here are recycled by height in CreateZoneForGame, separately from the
    /// per-zone pool lists.
    /// </summary>
    public void AddToRecicleList(PoolData go)
    {
        toRecicleItems.Add(go);
    }
    /// <summary>
    /// Stacks one zone on top of the level. With nZoneID −1 the first zone is drawn uniformly from
    /// 0 to 24, and later zones are drawn from the previous zone's connectedZones. That list must
    /// not be empty, or Range(0, 0) returns 0 and the indexer throws. A given id is used as is,
    /// with no connection check. createHelpers is passed through to ConfigureHole.
    /// </summary>
    public void CreateZoneForGame(int nZoneID = -1, bool createHelpers = false)
    {
        // True only while height is still 0, which means the first zone since Start. It suppresses
        // items in ConfigureHole and triggers the start placement at the end.
        bool isFirst = false;
        if (nZoneID == -1)
        {
            //Primera zona es aleatoria o la de entrenamiento
            if (height == 0)
            {
                isFirst = true;
                lastZoneID = UnityEngine.Random.Range(0, 25);
            }
            else
            {


                lastHoleLeft = zones[lastZoneID].holesMap[0].holes[0].upLeft;
                lastHoleRight = zones[lastZoneID].holesMap[0].holes[3].upRight;
                lastZoneID = zones[lastZoneID].connectedZones[UnityEngine.Random.Range(0, zones[lastZoneID].connectedZones.Count)];
            }
        }
        else
        {
            if (height == 0)
            {
                isFirst = true;

            }
            lastZoneID = nZoneID;
        }

        // Keeps the old top. For a 20-row zone on height 40, extraHeight is 40, height becomes 60,
        // and rows 0 to 19 sit at y 60 down to 41.
        int extraHeight = height;
        height += zones[lastZoneID].ids.Count;
        // A lava section opens only when more than two lava-free zones have passed, no section is
        // open, height exceeds 30, the level is past 2, and Random.value beats GetLavaProbability.
        // The 0.93 threshold leaves about a 7 percent chance; under a LAVA_FLOOR quest, 0.65
        // leaves about 35 percent.
        isFirstLava = false;
        isLastLava = false;


        //Lava
        if (withoutLava > 2 && lavaZonesCount == 0 && UnityEngine.Random.value > GetLavaProbability() && height > 30 && GameController.instance.currentLevel > 2)
        {
            withoutLava = 0;
            isFirstLava = true;
            lavaZonesCount = 1;
            LavaBehaviour.instance.UpdateHeight(extraHeight, true); //Forzando de golpe
            LavaBehaviour.instance.UpdateHeight(height);
        }
        else
        {
            // The zone right after a first-lava zone always closes the section, so each section is
            // exactly two zones long. withoutLava does not grow for either of them.
            if (lavaZonesCount == 1)
            {
                isLastLava = true;
                lavaZonesCount = 0;
                LavaBehaviour.instance.UpdateHeight(height);
            }
            else
            {

                withoutLava++;
            }
        }

        // poolLists holds the newest zone at index 0. With three entries, the oldest at index 2 is
        // recycled and dropped, so after the insert below only the three newest zones keep their
        // spawned items.
        if (poolLists.Count == 3)
        {
            //Eliminamos última zona creada si la anterior no ha desaparecido.
            foreach (PoolData go in poolLists[2].items)
            {
                FenberioPool.instance.Recycle(go);
            }
            poolLists.RemoveAt(2);
        }
        // Recycled items leave the list, so each is recycled once.
        for (int i = toRecicleItems.Count - 1; i >= 0; i--)
        {
            // Walking the list backward keeps the remaining indexes valid after RemoveAt. With
            // height 100, anything below y 55 is recycled.
            if (toRecicleItems[i].transform.position.y < height - 45)
            {
                FenberioPool.instance.Recycle(toRecicleItems[i]);
                toRecicleItems.RemoveAt(i);
            }
        }

        // newItems collects every pooled object spawned for this zone, so the whole zone can be
        // recycled together later through poolLists.
        PoolList pl = new PoolList();
        List<PoolData> newItems = new List<PoolData>();
        List<GameObject> objectsData = new List<GameObject>();

        // Rows are spawned from the highest index, the bottom, upward. Each cell uses its case's
        // pooled prefab at x = j − 4.5, y = height − i. Ids here must be non-negative, because
        // they index slotCases directly.
        for (int i = zones[lastZoneID].ids.Count - 1; i >= 0; i--)
        {
            for (int j = 0; j < 10; j++)
            {

                int idSlot = zones[lastZoneID].ids[i].ids[j];

                SlotCase scAux = slotCases[idSlot];
                //Instanciamos nombre correspondiente
                PrefabByPiece pbpAux = piecePrefabs[scAux.prefabID];
                PoolData goAux = FenberioPool.instance.Spawn(pbpAux.poolType, new Vector3(j - 4.5f, height - i, 0), Quaternion.identity).GetComponent<PoolData>();
                goAux.GetComponent<PieceBehaviour>().Init(j, i, zones[lastZoneID], scAux.type, scAux, isLava, isFirstLava, isLastLava);
                newItems.Add(goAux);

                // Pieces whose prefabID is 3 skip the floor setup below. Every other prefab must
                // have a child 0 with a second child that holds a MeshRenderer and a MeshFilter.
                if (scAux.prefabID != 3)
                {

                    // Set in both branches, because a pooled piece can come back with the renderer
                    // state left by its earlier use.
                    if (scAux.type == SlotType.FREE)
                    {
                        goAux.transform.GetChild(0).GetChild(1).GetComponent<MeshRenderer>().enabled = false;
                    }
                    else
                    {
                        goAux.transform.GetChild(0).GetChild(1).GetComponent<MeshRenderer>().enabled = true;
                    }
                    // Uses the same parity-based rotation as CreateZoneForEditor, applied to child
                    // 0 instead of the root.
                    if (j % 2 == 0 && i % 2 == 0)
                    {
                        goAux.transform.GetChild(0).eulerAngles = new Vector3(270, 0, 0);
                    }
                    else
                    {
                        if (j % 2 != 0 && i % 2 == 0)
                        {
                            goAux.transform.GetChild(0).eulerAngles = new Vector3(0, 270, 90);
                        }
                    }
                    if (j % 2 == 0 && i % 2 != 0)
                    {
                        goAux.transform.GetChild(0).eulerAngles = new Vector3(0, 90, 270);
                    }
                    else
                    {
                        if (j % 2 != 0 && i % 2 != 0)
                        {
                            goAux.transform.GetChild(0).eulerAngles = new Vector3(90, 180, 0);
                        }
                    }

                    // In the first lava zone the two bottom rows (the highest indexes) get mesh 0
                    // and the rest mesh 1. In the last lava zone the two top rows get mesh 0
                    // instead. For a 20-row first-lava zone, rows 18 and 19 get mesh 0.
                    if (isFirstLava)
                    {

                        if (i >= zones[lastZoneID].ids.Count - 2)
                        {
                            goAux.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorMeshes[0];
                            goAux.transform.GetChild(0).GetChild(1).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorWayMeshes[0];
                        }
                        else
                        {
                            goAux.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorMeshes[1];
                            goAux.transform.GetChild(0).GetChild(1).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorWayMeshes[1];
                        }
                    }
                    else if (isLastLava)
                    {
                        if (i <= 1)
                        {

                            goAux.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorMeshes[0];
                            goAux.transform.GetChild(0).GetChild(1).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorWayMeshes[0];
                        }
                        else
                        {

                            goAux.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorMeshes[1];
                            goAux.transform.GetChild(0).GetChild(1).GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.lavaFloorWayMeshes[1];
                        }
                    }
                    else
                    {
                        // Normal meshes are assigned explicitly, so a pooled piece that last
                        // showed lava returns to the normal look.
                        goAux.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh = floorNormalMesh;
                        goAux.transform.GetChild(0).GetChild(1).GetComponent<MeshFilter>().sharedMesh = floorWayNormalMesh;
                    }

                }
            }
        }

        // One side wall per hole row, centred between its two slot rows at height − 2i − 0.5; with
        // height 60, hole row 0 sits at 59.5. Outside lava every wall uses side mesh 0. In the
        // first lava zone the bottom wall uses mesh 1, in the last lava zone the top wall does,
        // and the others use mesh 2.
        for (int i = zones[lastZoneID].holesMap.Count - 1; i >= 0; i--)
        {
            PoolData goAux = FenberioPool.instance.Spawn(PoolItemType.SIDE_WALL, new Vector3(0, height - i * 2 - 0.5f, 0), sideWallPrefab.transform.rotation);
            newItems.Add(goAux);
            if (!isFirstLava && !isLastLava)
            {

                goAux.GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.sideMeshes[0];
            }
            else
            {
                if (isFirstLava)
                {
                    if (i == zones[lastZoneID].holesMap.Count - 1)
                    {
                        goAux.GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.sideMeshes[1];
                    }
                    else
                    {
                        goAux.GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.sideMeshes[2];
                    }
                }
                else if (isLastLava)
                {
                    if (i == 0)
                    {
                        goAux.GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.sideMeshes[1];
                    }
                    else
                    {
                        goAux.GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.sideMeshes[2];
                    }
                }
            }

            // When an outermost hole is open toward the edge, a bounce object goes just outside
            // the grid at x −4.75 or 4.75. It sits half a unit above the hole row's upper slot
            // row, with its first child switched on.
            if (zones[lastZoneID].holesMap[i].holes[0].upLeft)
            {
                PoolData withOutSideAux = FenberioPool.instance.Spawn(PoolItemType.BOUNCE, new Vector3(-4.75f, height - i * 2 + 0.5f, -0.6f), rebotarPrefab.transform.rotation);
                withOutSideAux.transform.GetChild(0).gameObject.SetActive(true);
                newItems.Add(withOutSideAux);

            }


            if (zones[lastZoneID].holesMap[i].holes[3].upRight)
            {
                PoolData withOutSideAux = FenberioPool.instance.Spawn(PoolItemType.BOUNCE, new Vector3(4.75f, height - i * 2 + 0.5f, -0.6f), rebotarPrefab.transform.rotation);
                withOutSideAux.transform.GetChild(0).gameObject.SetActive(true);
                newItems.Add(withOutSideAux);
            }

            // Holes are configured left to right, and each call appends one GameHoleData to
            // holesInGame.
            for (int j = 0; j < 4; j++)
            {
                ConfigureHole(i, j, isFirst, ref objectsData, ref newItems, createHelpers);
            }
        }
        pl.items = newItems;
        pl.objects = objectsData;
        // Inserted at the front, so index 2 always names the oldest zone that is kept.
        poolLists.Insert(0, pl);

        // Start placement. The tutorial uses the first hole whose tutorialID is 1 and returns.
        // Otherwise a random hole is chosen that has no pickup or artifact, is OPENED and lies
        // above y 10. The starting zone has no items, so this reduces to open holes above y 10. If
        // none exist, Range(0, 0) gives 0 and indexing the empty list throws.
        if (isFirst)
        {
            List<GameHoleData> validHoles = new List<GameHoleData>();
            if (GameController.instance.tutorialEnabled)
            {
                foreach (GameHoleData ghd in holesInGame)
                {
                    if (ghd.data.tutorialID == 1)
                    {
                        PlayerBarBheaviour.instance.InitPosition(ghd);
                        return;
                    }
                }
            }

            else
            {
                foreach (GameHoleData ghd in holesInGame)
                {
                    if (ghd.artifact == ArtifactType.NONE && ghd.pickup == PickUpType.NONE && ghd.data.type == HoleType.OPENED && ghd.y > 10)
                    {
                        validHoles.Add(ghd);
                    }
                }
                int id = UnityEngine.Random.Range(0, validHoles.Count);
                GameHoleData ghd2 = validHoles[id];

                PlayerBarBheaviour.instance.InitPosition(ghd2);
            }

        }

    }

    /// <summary>
    /// Decides what, if anything, sits on one hole, spawns it from the pool, adds it to poolList
    /// and appends a GameHoleData to holesInGame. Hole column x maps to world x = 2x − 3 (−3, −1, 1
    /// or 3) and hole row y to world y = height − 2y; items sit half a unit lower. For hole row 2,
    /// column 1 with height 60, the item lands at (−1, 55.5).
    /// </summary>
    public void ConfigureHole(int y, int x, bool createPlayer, ref List<GameObject> objectsList, ref List<PoolData> poolList, bool createHelper)
    {
        float yFixed = height - y * 2;
        float xFixed = x * 2 - 3;
        HoleData hdAux = zones[lastZoneID].holesMap[y].holes[x];
        GameHoleData ghd = null;
        // Nothing is spawned in the starting zone; every hole is recorded empty, which the start
        // search in CreateZoneForGame relies on.
        if (createPlayer)
        {
            //Si es zona inicial no instanciamos nada, solo creamos
            ghd = new GameHoleData(PickUpType.NONE, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);
        }
        else
        {

            // Tutorial zones place items from the hole's lists without any roll, and a checkpoint
            // wins over a coin.
            if (zones[lastZoneID].tutorialZone)
            {
                if (hdAux.pickups.Contains(PickUpType.CHECKPOINT))
                {

                    ghd = new GameHoleData(PickUpType.CHECKPOINT, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.CHECKPOINT, new Vector3(xFixed, yFixed - 0.5f, 0), checkPointPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                }

                else if (hdAux.pickups.Contains(PickUpType.COIN))
                {
                    ghd = new GameHoleData(PickUpType.COIN, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.COIN, new Vector3(xFixed, yFixed - 0.5f, 0), coinPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);


                }
                else
                {
                    ghd = new GameHoleData(PickUpType.NONE, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);

                }
            }
            else
            {

                // Branches are tried in order and the first that passes wins, so a hole gets at
                // most one pickup or artifact. Each condition rolls its own Random.value, and a
                // failed roll falls through to the next branch. Checkpoint and invincible pass 15
                // percent of the time, artifacts pass with one minus their GetArtifactProbability
                // threshold, and a plain coin passes 30 percent. Artifacts also need a minimum
                // level, and slow walls, launchers and past teleports are kept out of both lava
                // zones.
                if (hdAux.pickups.Contains(PickUpType.CHECKPOINT) && UnityEngine.Random.value > 0.85f && !hdAux.artifacts.Contains(ArtifactType.TELEPORT_EXIT) && !hdAux.artifacts.Contains(ArtifactType.LIGHT_ON))
                {
                    ghd = new GameHoleData(PickUpType.CHECKPOINT, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.CHECKPOINT, new Vector3(xFixed, yFixed - 0.5f, 0), checkPointPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                }
                else if (hdAux.pickups.Contains(PickUpType.INVINCIBLE) && UnityEngine.Random.value > 0.85f && !hdAux.artifacts.Contains(ArtifactType.TELEPORT_EXIT) && !hdAux.artifacts.Contains(ArtifactType.LIGHT_ON))
                {
                    ghd = new GameHoleData(PickUpType.CHECKPOINT, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.INVINCIBLE, new Vector3(xFixed, yFixed - 0.5f, 0), invinciblePrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                }
                else if (hdAux.artifacts.Contains(ArtifactType.SLOW_WALL) && UnityEngine.Random.value > GetArtifactProbability(ArtifactType.SLOW_WALL) && GameController.instance.currentLevel > 0 && !isLastLava && !isFirstLava)
                {
                    ghd = new GameHoleData(PickUpType.NONE, ArtifactType.SLOW_WALL, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.SLOW_WALL, new Vector3(xFixed, yFixed - 0.5f, 0), slowWallPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                }
                else if (hdAux.artifacts.Contains(ArtifactType.LAUNCHER) && UnityEngine.Random.value > GetArtifactProbability(ArtifactType.LAUNCHER) && GameController.instance.currentLevel > 8 && !isLastLava && !isFirstLava)
                {
                    ghd = new GameHoleData(PickUpType.NONE, ArtifactType.LAUNCHER, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.LAUNCHER, new Vector3(xFixed, yFixed - 0.5f, 0), lanzaBolasPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                }

                else if (hdAux.artifacts.Contains(ArtifactType.TELEPORT_ENTER) && UnityEngine.Random.value > GetArtifactProbability(ArtifactType.TELEPORT_ENTER) && GameController.instance.currentLevel > 3)
                {
                    ghd = new GameHoleData(PickUpType.NONE, ArtifactType.TELEPORT_ENTER, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.TELEPORT, new Vector3(xFixed, yFixed - 0.5f, 0), teleportPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                    // SetExit receives the spot where an item on this zone's TELEPORT_EXIT hole
                    // would sit. Only this zone's hole map is searched, and if it has no such hole
                    // SetExit is not called.
                    TeleportBehaviour tb = go.GetComponent<TeleportBehaviour>();
                    //Finding the exit
                    for (int k = zones[lastZoneID].holesMap.Count - 1; k >= 0; k--)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            if (zones[lastZoneID].holesMap[k].holes[j].artifacts.Contains(ArtifactType.TELEPORT_EXIT))
                            {
                                tb.SetExit(new Vector3(j * 2 - 3, height - k * 2 - 0.5f, 0));
                                break;
                            }
                        }
                    }
                }
                else if (hdAux.artifacts.Contains(ArtifactType.TELEPORT_PAST_ENTER) && UnityEngine.Random.value > GetArtifactProbability(ArtifactType.TELEPORT_PAST_ENTER) && GameController.instance.currentLevel > 10 && !isLastLava && !isFirstLava)
                {
                    ghd = new GameHoleData(PickUpType.NONE, ArtifactType.TELEPORT_PAST_ENTER, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.TELEPORT_PAST, new Vector3(xFixed, yFixed - 0.5f, 0), tpToPastPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                    // Uses the same exit search as the teleport, this time for a
                    // TELEPORT_PAST_EXIT hole.
                    TeleportToPastBehaviour tb = go.GetComponent<TeleportToPastBehaviour>();
                    //Finding the exit
                    for (int k = zones[lastZoneID].holesMap.Count - 1; k >= 0; k--)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            if (zones[lastZoneID].holesMap[k].holes[j].artifacts.Contains(ArtifactType.TELEPORT_PAST_EXIT))
                            {
                                tb.SetExit(new Vector3(j * 2 - 3, height - k * 2 - 0.5f, 0));

                                break;
                            }
                        }
                    }
                }
                else if (hdAux.artifacts.Contains(ArtifactType.LIGHT_OFF) && UnityEngine.Random.value > GetArtifactProbability(ArtifactType.LIGHT_OFF) && GameController.instance.currentLevel > 6)
                {
                    ghd = new GameHoleData(PickUpType.NONE, ArtifactType.LIGHT_OFF, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.TURN_OFF, new Vector3(xFixed, yFixed - 0.5f, 0), switchPrefab.transform.rotation);
                    ghd.item = go.transform;
                    poolList.Add(go);
                    // The switch's turn-on position is the item spot of this zone's LIGHT_ON hole,
                    // found with the same search.
                    SwitchBehaviour sw = go.GetComponent<SwitchBehaviour>();
                    //Finding the exit
                    for (int k = zones[lastZoneID].holesMap.Count - 1; k >= 0; k--)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            if (zones[lastZoneID].holesMap[k].holes[j].artifacts.Contains(ArtifactType.LIGHT_ON))
                            {
                                sw.SetTurnOnPosition(new Vector3(j * 2 - 3, height - k * 2 - 0.5f, 0));
                                break;
                            }
                        }
                    }
                }

                else if (hdAux.type == HoleType.OPENED && UnityEngine.Random.value > 0.7f && !hdAux.artifacts.Contains(ArtifactType.TELEPORT_EXIT) && !hdAux.artifacts.Contains(ArtifactType.LIGHT_ON))
                {
                    // A coin needs only an OPENED hole that is not a teleport exit or light-on
                    // spot. Its CoinBehaviour gets this hole both as ghd and as an entry in ghds.
                    ghd = new GameHoleData(PickUpType.COIN, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);
                    PoolData go = FenberioPool.instance.Spawn(PoolItemType.COIN, new Vector3(xFixed, yFixed - 0.5f, 0), coinPrefab.transform.rotation);
                    go.GetComponent<CoinBehaviour>().ghd = ghd;
                    go.GetComponent<CoinBehaviour>().ghds.Add(ghd);
                    poolList.Add(go);
                    ghd.item = go.transform;

                }
                else
                {
                    ghd = new GameHoleData(PickUpType.NONE, ArtifactType.NONE, hdAux, (int)xFixed, (int)yFixed);
                }
            }

        }

        // A helper is added when the hole's artifact or pickup matches the current quest type;
        // TELEPORT_ENTER counts for a TELEPORT quest, and invincible pickups never get one.
        // Helpers go to the height-based recycle list rather than the zone's pool list, and their
        // first child is moved to layer 1.
        if (createHelper)
        {
            bool create = false;
            if (ghd.pickup == PickUpType.INVINCIBLE)
            {
            }
            else if (ghd.artifact == ArtifactType.SLOW_WALL)
            {
                if (GameController.instance.currentQuest.type == QuestType.SLOW_WALL)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.LAUNCHER)
            {
                if (GameController.instance.currentQuest.type == QuestType.LAUNCHER)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.TELEPORT_ENTER)
            {
                if (GameController.instance.currentQuest.type == QuestType.TELEPORT)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.TELEPORT_PAST_ENTER)
            {
                if (GameController.instance.currentQuest.type == QuestType.TELEPORT_PAST)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.LIGHT_OFF)
            {
                if (GameController.instance.currentQuest.type == QuestType.SWITCH_LIGHT)
                {
                    create = true;
                }
            }
            else if (ghd.pickup == PickUpType.COIN)
            {
                if (GameController.instance.currentQuest.type == QuestType.COLLECT_COINS)
                {
                    create = true;
                }
            }

            if (create)
            {
                PoolData go = FenberioPool.instance.Spawn(PoolItemType.HELPER, new Vector3(ghd.x, ghd.y - 0.5f, 0), circularHelperPrefab.transform.rotation);
                ghd.helper = go.transform;
                AddToRecicleList(go);
                go.transform.GetChild(0).gameObject.layer = 1;

            }

        }
        // Added even when nothing was spawned, so holesInGame holds every hole of every zone since
        // Start.
        holesInGame.Add(ghd);
    }

    /// <summary>
    /// Applies the helper rule from ConfigureHole to every hole recorded so far, using the current
    /// quest type.
    /// </summary>
    public void ConfigureHoles()
    {
        foreach (GameHoleData ghd in holesInGame)
        {
            bool create = false;
            if (ghd.pickup == PickUpType.INVINCIBLE)
            {
            }
            else if (ghd.artifact == ArtifactType.SLOW_WALL)
            {
                if (GameController.instance.currentQuest.type == QuestType.SLOW_WALL)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.LAUNCHER)
            {
                if (GameController.instance.currentQuest.type == QuestType.LAUNCHER)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.TELEPORT_ENTER)
            {
                if (GameController.instance.currentQuest.type == QuestType.TELEPORT)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.TELEPORT_PAST_ENTER)
            {
                if (GameController.instance.currentQuest.type == QuestType.TELEPORT_PAST)
                {
                    create = true;
                }
            }
            else if (ghd.artifact == ArtifactType.LIGHT_OFF)
            {
                if (GameController.instance.currentQuest.type == QuestType.SWITCH_LIGHT)
                {
                    create = true;
                }
            }
            else if (ghd.pickup == PickUpType.COIN)
            {
                if (GameController.instance.currentQuest.type == QuestType.COLLECT_COINS)
                {
                    create = true;
                }
            }
            if (create)
            {
                PoolData go = FenberioPool.instance.Spawn(PoolItemType.HELPER, new Vector3(ghd.x, ghd.y - 0.5f, 0), circularHelperPrefab.transform.rotation);
                ghd.helper = go.transform;
                AddToRecicleList(go);
                go.transform.GetChild(0).gameObject.layer = 1;

            }

        }


    }


    [ContextMenu("UpdateConnectedZones")]
    public void UpdateConnectedZones()
    {
        // Rebuilds every zone's successor list. Zone zd can follow zone when each slot type in
        // zd's last row, its bottom row once placed, equals the entry at the same position in
        // zone.connectionFile. Tutorial zones never qualify, but a zone can list itself.
        // connectionFile needs at least as many entries as that row.
        foreach (ZoneData zone in zones)
        {
            zone.connectedZones = new List<int>();
            foreach (ZoneData zd in zones)
            {
                IdsFile ids = zd.ids[zd.ids.Count - 1];
                int i = 0;
                bool isConnected = true;
                foreach (int id in ids.ids)
                {
                    if (slotCases[id].type != zone.connectionFile[i] || zd.tutorialZone)
                    {
                        isConnected = false;

                    }
                    i++;
                }
                if (isConnected)
                {
                    zone.connectedZones.Add(zd.id);
                }
            }
        }
    }

    /// <summary>
    /// Reassigns each cell of currentZone to the case that matches its neighbourhood mask,
    /// free/wall type, ramp column (0 or 9) and parity side. The last match wins, and a cell with
    /// no match keeps its id. A replacement always has the cell's own type, so rewriting ids
    /// mid-scan never changes what IsFreeInCurrentZone reports for later cells.
    /// </summary>
    public void UpdateCurrentZoneCases()
    {
        for (int i = 0; i < zones[currentZone].ids.Count; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                Connection currentConnection = GetConnections(j, i);
                bool isRamp = (j == 0 || j == 9);

                SlotCase sc = null;
                SlotType type = IsFreeInCurrentZone(j, i) ? SlotType.FREE : SlotType.WALL;
                HoleSide side = GetSide(i, j);

                bool isOk = false;
                foreach (SlotCase sSc in slotCases)
                {

                    if (sSc.connections == currentConnection && sSc.type == type && sSc.isRamp == isRamp)
                    {
                        if (side == sSc.side)
                        {


                            sc = sSc;
                            isOk = true;
                        }
                    }
                }

                if (isOk)
                {
                    zones[currentZone].ids[i].ids[j] = sc.id;
                }

            }
        }
    }

    /// <summary>
    /// Stores a mesh and rotation for the neighbourhood of cell (x, y) in currentZone. Cases are
    /// matched on connections, ramp and side, but not type, so the given type overwrites theirs,
    /// and every match is updated, not just the first. With no match, a new case is appended with
    /// id equal to its index, the numbering UpdateIDS produces.
    /// </summary>
    public void AddOrUpdateSlot(SlotType type, int x, int y, Vector3 rot, Mesh m)
    {
        Connection currentConnection = GetConnections(x, y);
        bool isUpdated = false;
        int j = 0;

        bool isRamp = (x == 0 || x == 9);
        HoleSide side = GetSide(y, x);
        foreach (SlotCase sl in slotCases)
        {
            if (currentConnection == sl.connections && sl.isRamp == isRamp)
            {
                if (side == sl.side)
                {
                    sl.mesh = m;
                    sl.rotation = rot;
                    sl.type = type;
                    isUpdated = true;

                    Debug.LogWarning("Caso Actualizado." + j);
                }
            }
            j++;
        }
        if (!isUpdated)
        {
            SlotCase scAux = new SlotCase(slotCases.Count, type, currentConnection, isRamp, side, m, rot);
            slotCases.Add(scAux);
            Debug.Log("Caso creado.");
        }
    }

    /// <summary>
    /// Anything outside the ten columns or the zone's rows is not free. Negative ids are raw
    /// markers: −1 is free and any other negative, such as −2, is a wall. Non-negative ids take the
    /// type of their case.
    /// </summary>
    public bool IsFreeInCurrentZone(int x, int y)
    {
        if (x >= 0 && x <= 9 && y >= 0 && y < zones[currentZone].ids.Count)
        {
            int idSlot = zones[currentZone].ids[y].ids[x];
            SlotType type = SlotType.FREE;
            if (idSlot < 0)
            {
                if (idSlot == -1)
                {
                    type = SlotType.FREE;
                }
                else
                {
                    type = SlotType.WALL;
                }
            }
            else
            {
                type = slotCases[zones[currentZone].ids[y].ids[x]].type;

            }
            return (type == SlotType.FREE);
        }
        return false;
    }

    /// <summary>
    /// Returns the threshold that a roll in ConfigureHole must beat, so a larger value makes the
    /// artifact rarer. probs[1] applies when the quest matches the artifact, probs[0] otherwise.
    /// With probs {0.9, 0.6}, a launcher passes its roll 10 percent of the time normally and 40
    /// percent during a LAUNCHER quest. Each listed type needs an entry holding two values, or Find
    /// returns null and the index throws. Other types get 0.5.
    /// </summary>
    public float GetArtifactProbability(ArtifactType type)
    {
        if (type == ArtifactType.SLOW_WALL)
        {

            if (GameController.instance.currentQuest.type == QuestType.SLOW_WALL)
            {
                return artifactProbs.Find(a => (a.type == ArtifactType.SLOW_WALL)).probs[1];
            }
            return artifactProbs.Find(a => (a.type == ArtifactType.SLOW_WALL)).probs[0];

        }
        else if (type == ArtifactType.TELEPORT_ENTER)
        {
            // Teleports also use their quest value under a LAVA_FLOOR quest.
            if (GameController.instance.currentQuest.type == QuestType.TELEPORT || GameController.instance.currentQuest.type == QuestType.LAVA_FLOOR)
            {
                return artifactProbs.Find(a => (a.type == ArtifactType.TELEPORT_ENTER)).probs[1];
            }
            return artifactProbs.Find(a => (a.type == ArtifactType.TELEPORT_ENTER)).probs[0];

        }

        else if (type == ArtifactType.LIGHT_OFF)
        {
            if (GameController.instance.currentQuest.type == QuestType.SWITCH_LIGHT)
            {
                return artifactProbs.Find(a => (a.type == ArtifactType.LIGHT_OFF)).probs[1];
            }
            return artifactProbs.Find(a => (a.type == ArtifactType.LIGHT_OFF)).probs[0];
        }

        else if (type == ArtifactType.LAUNCHER)
        {
            if (GameController.instance.currentQuest.type == QuestType.LAUNCHER)
            {
                return artifactProbs.Find(a => (a.type == ArtifactType.LAUNCHER)).probs[1];
            }
            return artifactProbs.Find(a => (a.type == ArtifactType.LAUNCHER)).probs[0];
        }
        else if (type == ArtifactType.TELEPORT_PAST_ENTER)
        {
            if (GameController.instance.currentQuest.type == QuestType.TELEPORT_PAST)
            {
                return artifactProbs.Find(a => (a.type == ArtifactType.TELEPORT_PAST_ENTER)).probs[1];
            }
            return artifactProbs.Find(a => (a.type == ArtifactType.TELEPORT_PAST_ENTER)).probs[0];
        }
        return 0.5f;
    }

    /// <summary>
    /// Works like the artifact thresholds: the lava roll passes when Random.value is above the
    /// returned value.
    /// </summary>
    public float GetLavaProbability()
    {
        if (GameController.instance.currentQuest.type == QuestType.LAVA_FLOOR)
        {
            return 0.65f;
        }
        return 0.93f;
    }


}

/// <summary>
/// One zone template. Its id must equal its index in SceneGenerator.zones.
/// </summary>
[System.Serializable]
public class ZoneData
{
    public int id;
    /// <summary>
    /// Slot rows, with row 0 at the top once placed.
    /// </summary>
    public List<IdsFile> ids;
    /// <summary>
    /// Hole rows, one per two slot rows; hole row i covers slot rows 2i and 2i+1.
    /// </summary>
    public List<HoleRow> holesMap;
    /// <summary>
    /// Slot types that UpdateConnectedZones compares, position by position, with a candidate
    /// successor's bottom row.
    /// </summary>
    public List<SlotType> connectionFile;
    /// <summary>
    /// Ids of zones that may be stacked on top of this one. Filled by UpdateConnectedZones and
    /// sampled uniformly by CreateZoneForGame.
    /// </summary>
    public List<int> connectedZones;
    /// <summary>
    /// Kept out of every connectedZones list. Its holes get items without random rolls.
    /// </summary>
    public bool tutorialZone;
}

/// <summary>
/// One row of slot ids, 10 wide.
/// </summary>
[System.Serializable]
public class IdsFile
{
    /// <summary>
    /// Gameplay indexes slotCases with these values directly, so only non-negative ids work there.
    /// The currentZone helpers also accept −1 as free and other negatives as wall.
    /// </summary>
    public List<int> ids;
}

/// <summary>
/// The four holes of one pair of slot rows.
/// </summary>
[System.Serializable]
public class HoleRow
{
    /// <summary>
    /// Four holes; hole j covers slot columns 2j+1 and 2j+2 and sits at world x = 2j − 3.
    /// </summary>
    public HoleData[] holes;
}

[System.Serializable]
public class HoleData
{
    /// <summary>
    /// Set by UpdateHoles from the two upper slots of the hole's block.
    /// </summary>
    public bool upLeft;
    public bool upRight;
    /// <summary>
    /// OPENED when any slot of the hole's block is free.
    /// </summary>
    public HoleType type;
    /// <summary>
    /// A value of 1 marks the player's start hole in the tutorial.
    /// </summary>
    public int tutorialID;
    /// <summary>
    /// Candidates that ConfigureHole may place; at most one of all these candidates is chosen per
    /// hole.
    /// </summary>
    public List<PickUpType> pickups;
    public List<ArtifactType> artifacts;
}

/// <summary>
/// A hole placed in the running game, with what was spawned on it.
/// </summary>
public class GameHoleData
{
    public PickUpType pickup;
    public ArtifactType artifact;
    public HoleData data;
    /// <summary>
    /// World position of the hole: x runs from −3 to 3 in steps of 2, and y is the upper slot row
    /// of its pair.
    /// </summary>
    public int x;
    public int y;
    /// <summary>
    /// Pooled object spawned on the hole; stays null when nothing was placed.
    /// </summary>
    public Transform item;
    /// <summary>
    /// Quest helper object, set only when one was spawned.
    /// </summary>
    public Transform helper;

    public GameHoleData(PickUpType pickup, ArtifactType artifact, HoleData data, int x, int y)
    {
        this.pickup = pickup;
        this.artifact = artifact;
        this.data = data;
        this.x = x;
        this.y = y;
    }
}

/// <summary>
/// A reusable cell type that zones refer to by index. Its connections, isRamp and side form the key
/// that UpdateCurrentZoneCases and AddOrUpdateSlot match on.
/// </summary>
[System.Serializable]
public class SlotCase
{
    public int id;
    public SlotType type;
    public Connection connections;
    public bool isRamp;
    public HoleSide side;
    public Mesh mesh;
    public Vector3 rotation;
    /// <summary>
    /// Index into piecePrefabs. The seven-argument constructor leaves it 0 until UpdatePrefabID
    /// runs.
    /// </summary>
    public int prefabID;

    public SlotCase()
    {
    }

    public SlotCase(int id, SlotType type, Connection connections, bool isRamp, HoleSide side, Mesh mesh, Vector3 rotation)
    {
        this.id = id;
        this.type = type;
        this.connections = connections;
        this.isRamp = isRamp;
        this.side = side;
        this.mesh = mesh;
        this.rotation = rotation;
    }
}

[System.Serializable]
public class PieceMesh
{
    public Mesh[] meshes;
}

[System.Serializable]
public class ArtifactProbability
{
    public ArtifactType type;
    /// <summary>
    /// probs[0] is the threshold without a matching quest and probs[1] the threshold with one.
    /// </summary>
    public float[] probs;
}

/// <summary>
/// Links a mesh to a pool type. The id must equal the entry's position, because prefabID is used as
/// a list index.
/// </summary>
[System.Serializable]
public class PrefabByPiece
{
    public int id;
    public Mesh mesh;
    public PoolItemType poolType;
}

/// <summary>
/// What one zone spawned, recycled together.
/// </summary>
[System.Serializable]
public class PoolList
{
    /// <summary>
    /// Recycled through FenberioPool once the zone drops out of the three newest.
    /// </summary>
    public List<PoolData> items;
    public List<GameObject> objects;
}

[System.Serializable]
public class TextureByArtifactType
{
}

[System.Serializable]
public class TextureByPickUpType
{
}

/// <summary>
/// FREE cells open holes and set connection flags; every other cell is WALL.
/// </summary>
public enum SlotType
{
    FREE,
    WALL
}

public enum HoleType
{
    OPENED,
    CLOSED
}

/// <summary>
/// Assigned by GetSide from the parity of a cell's column and row.
/// </summary>
public enum HoleSide
{
    UP_LEFT,
    UP_RIGHT,
    DOWN_LEFT,
    DOWN_RIGHT
}

/// <summary>
/// NONE, together with ArtifactType.NONE, marks an empty hole, the only kind eligible as a start.
/// </summary>
public enum PickUpType
{
    NONE,
    COIN,
    CHECKPOINT,
    INVINCIBLE
}

/// <summary>
/// Each TELEPORT_ENTER, TELEPORT_PAST_ENTER or LIGHT_OFF artifact looks for its paired exit or
/// LIGHT_ON hole in the same zone.
/// </summary>
public enum ArtifactType
{
    NONE,
    SLOW_WALL,
    LAUNCHER,
    TELEPORT_ENTER,
    TELEPORT_EXIT,
    TELEPORT_PAST_ENTER,
    TELEPORT_PAST_EXIT,
    LIGHT_OFF,
    LIGHT_ON
}

/// <summary>
/// Which nearby cells are free, as GetConnections sets them.
/// </summary>
[System.Flags]
public enum Connection
{
    /// <summary>
    /// Each flag is a distinct bit, so GetConnections can combine them with |. Masks are matched
    /// with ==, so a case applies only to exactly the same neighbourhood.
    /// </summary>
    NONE = 0,
    LEFT = 1 << 0,
    DOUBLE_LEFT = 1 << 1,
    UP_LEFT = 1 << 2,
    UP_LEFT_DOUBLE = 1 << 3,
    UP_CENTER = 1 << 4,
    DOUBLE_UP = 1 << 5,
    UP_RIGHT = 1 << 6,
    UP_RIGHT_DOUBLE = 1 << 7,
    RIGHT = 1 << 8,
    DOUBLE_RIGHT = 1 << 9,
    DOWN_RIGHT = 1 << 10,
    DOWN_RIGHT_DOUBLE = 1 << 11,
    DOWN_CENTER = 1 << 12,
    DOUBLE_DOWN = 1 << 13,
    DOWN_LEFT = 1 << 14,
    DOWN_LEFT_DOUBLE = 1 << 15,
    DOUBLE_LEFT_DOWN = 1 << 16,
    DOUBLE_LEFT_UP = 1 << 17,
    DOUBLE_UP_LEFT = 1 << 18,
    DOUBLE_UP_RIGHT = 1 << 19,
    DOUBLE_RIGHT_UP = 1 << 20,
    DOUBLE_RIGHT_DOWN = 1 << 21,
    DOUBLE_DOWN_RIGHT = 1 << 22,
    DOUBLE_DOWN_LEFT = 1 << 23
}

/// <summary>
/// Keys for FenberioPool.Spawn; PrefabByPiece.poolType picks one for each slot case.
/// </summary>
public enum PoolItemType
{
    PIECE,
    WALL_PIECE,
    SIDE_WALL,
    BOUNCE,
    COIN,
    CHECKPOINT,
    INVINCIBLE,
    SLOW_WALL,
    LAUNCHER,
    TELEPORT,
    TELEPORT_PAST,
    TURN_OFF,
    HELPER,
    BALL
}
