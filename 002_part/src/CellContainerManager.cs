using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level editor's cell container: which cells can take a cake, and the teleport images.
/// </summary>
public class CellContainerManager : MonoBehaviour
{
    public enum TELEPORT_TYPE { IN, OUT }

    public static CellContainerManager Instance { get; private set; }

    public List<int> CakeIncreatableCell = new List<int>();
    public GameObject[] telePortImageList;

    void Awake()
    {
        Instance = this;
    }
}
