using UnityEngine;

/// <summary>
/// Sits on every pooled object and tells the pool its type and whether it is in use.
/// </summary>
public class PoolData : MonoBehaviour
{
    public PoolItemType type;
    public bool inUse;
}
