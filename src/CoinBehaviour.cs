/*
 * Holds a GameHoleData and a list of them, with the list starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinBehaviour : MonoBehaviour
{
    public GameHoleData ghd;
    public List<GameHoleData> ghds = new List<GameHoleData>();
}
