/*
 * Sets up one grid piece: Init stores its grid coordinates, slot type and case, applies the case
 * rotation, then picks the mesh. For a first or last lava piece it swaps in a variant from the
 * generator's mesh list, found by matching the case mesh. OnDrawGizmos shows the slot type in the
 * editor.
 */
using UnityEngine;

public class PieceBehaviour : MonoBehaviour
{
    public int poolID, x, y;
    public SlotType type;

    public SlotCase slotCase;
    public int currentMesh;

    public Color wallColor, freColor;

    public Transform floor;
    public void Init(int nx, int ny, ZoneData zone, SlotType ntype, SlotCase caso, bool isLava, bool isFirstLava, bool isLastLava)
    {
        x = nx;
        y = ny;
        type = ntype;
        slotCase = caso;
        transform.localEulerAngles = caso.rotation;
        if(SceneGenerator.instance == null)
        {
            GetComponent<MeshFilter>().sharedMesh = caso.mesh;
            return;
        }

        // Without a MeshFilter the piece keeps only its coordinates, type and rotation.
        if (!GetComponent<MeshFilter>())
            return;
        if (isFirstLava)
        {
            // Rows from ids.Count - 2 up take variant 1, others variant 2; e.g. with 10 ids, rows
            // 8 and 9 use variant 1. A null case mesh clears the mesh without searching.
            if (ny >= zone.ids.Count - 2)
                if (caso.mesh == null)
                    GetComponent<MeshFilter>().sharedMesh = null;
                else
                    GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.piecesMeshes.Find(p => p.meshes[0] == caso.mesh).meshes[1];
            else
                if (caso.mesh == null)
                GetComponent<MeshFilter>().sharedMesh = null;
            else
                GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.piecesMeshes.Find(p => p.meshes[0] == caso.mesh).meshes[2];
        }
        else
        if (isLastLava)
        {
            // Here rows 0 and 1 take variant 1, later rows variant 2.
            if (ny <= 1)
                if (caso.mesh == null)
                    GetComponent<MeshFilter>().sharedMesh = null;
                else
                    GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.piecesMeshes.Find(p => p.meshes[0] == caso.mesh).meshes[1];
            else
                if (caso.mesh == null)
                GetComponent<MeshFilter>().sharedMesh = null;
            else
                GetComponent<MeshFilter>().sharedMesh = SceneGenerator.instance.piecesMeshes.Find(p => p.meshes[0] == caso.mesh).meshes[2];
        }
        else
            GetComponent<MeshFilter>().sharedMesh = caso.mesh;
    }

    private void OnDrawGizmos()
    {
        // Other slot types keep whatever gizmo color was last set.
        if (type == SlotType.FREE)
            Gizmos.color = freColor;
        if (type == SlotType.WALL)
            Gizmos.color = wallColor;

        Gizmos.DrawCube(transform.position, Vector3.one * .6f);

        // Only cells with even x and odd y, e.g. (2,3), get a sphere, offset half a unit left and
        // up with z forced to 0.
        if(x % 2 == 0 && y % 2 != 0)
        {
            Gizmos.color = Color.black;
            var elevatorPos = new Vector3(transform.position.x - .5f, transform.position.y + .5f, 0);
            Gizmos.DrawSphere(elevatorPos, .25f);
        }
    }
}
