/*
 * Draws editor gizmos for one grid slot: a sphere colored by slot type, a black marker up and to
 * the left on cells where x and y are both even, and yellow cubes at each coincidencias position.
 */
using System.Collections.Generic;
using UnityEngine;

public class PieceDataGeneratorHelper : MonoBehaviour
{
    public bool draw = false;
    public SlotType type;
    public int x;
    public int y;
    public Color wallColor;
    public Color freColor;

    [SerializeField]
    public List<HelperViewer> coincidencias;

    private void Start()
    {
        
    }

    private void OnDrawGizmos()
    {
        // Slot types other than FREE and WALL keep whatever gizmo color was set last.
        if (type == SlotType.FREE)
        {
            Gizmos.color = freColor;
        }
        else if (type == SlotType.WALL)
        {
            Gizmos.color = wallColor;

        }
        
        Gizmos.DrawSphere(transform.position,0.4f);
        // e.g. cell (4, 2) at position p gets the black sphere at p.x - 0.5, p.y + 0.5, with z
        // forced to 0.
        if (x % 2 == 0 && y % 2 == 0)
        {
            Gizmos.color = Color.black;
            Vector3 pos = new Vector3(transform.position.x - 0.5f, transform.position.y + 0.5f,0) ;
           
            Gizmos.DrawSphere(pos,0.4f);
        }

        if (coincidencias != null)
        {
            foreach (var c in coincidencias)
            {
                Gizmos.color = Color.yellow;
                // Each cube is drawn at z -1 whatever z is stored in position.
                Gizmos.DrawCube(new Vector3(c.position.x,c.position.y,-1), Vector3.one*0.6f);
            }
        }
       
    }
}

/// <summary>
/// Only position is read by the gizmo drawing here.
/// </summary>
[System.Serializable]
public class HelperViewer
{
    public Vector3 position;
    public Mesh mesh;
    public Vector3 localRotation = Vector3.zero;
}
