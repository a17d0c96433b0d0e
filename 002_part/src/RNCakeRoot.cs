using UnityEngine;

/// <summary>
/// The 2 x 2 cake blocker on the RN board.
/// </summary>
public class RNCakeRoot : MonoBehaviour
{
    public int myCakeNumber;
    public CakeManager myManager;

    public void Init(int blockNum, string lowerStr)
    {
    }

    public int breakCakePiece(int blockNum, int x, int y, RNBlockControl[,] blocks, object extra)
    {
        return -1;
    }
}
