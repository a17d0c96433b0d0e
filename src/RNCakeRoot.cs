using UnityEngine;

/// <summary>
/// The cake part of an RN piece. Four cake pieces in a 2 x 2 square make one cake: the first piece
/// laid starts a cake in RNBoardControl.cakeList (its number is myCakeNumber) with a CakeManager in
/// cakeManagerList, and the next pieces of the same kind and colour that fit in that square join it.
/// The cake's pieces share the manager's life: each move can eat at most maxCountAtOnce of it.
/// </summary>
public class RNCakeRoot : MonoBehaviour
{
    public int myCakeNumber;
    public CakeManager myManager;

    public void Init(int blockNum, string lowerStr)
    {
        RNBoardControl board = RNBoardControl.Instance;
        RNBlockControl piece = transform.parent.GetComponent<RNBlockControl>();
        int kind = RNBlockControl.ConvertBlockTypeForMultiColor(blockNum);
        foreach (var cake in board.cakeList)
        {
            RNBlockControl first = cake.Value[0];
            int count = System.Array.IndexOf(cake.Value, null);
            if (count < 0 || RNBlockControl.ConvertBlockTypeForMultiColor(first.BlockNum) != kind || first.ColorType != piece.ColorType)
                continue;
            int minX = piece.X, maxX = piece.X, minY = piece.Y, maxY = piece.Y;
            for (int i = 0; i < count; i++)
            {
                minX = Mathf.Min(minX, cake.Value[i].X);
                maxX = Mathf.Max(maxX, cake.Value[i].X);
                minY = Mathf.Min(minY, cake.Value[i].Y);
                maxY = Mathf.Max(maxY, cake.Value[i].Y);
            }
            if (maxX - minX > 1 || maxY - minY > 1)
                continue;
            myCakeNumber = cake.Key;
            myManager = first.cake.myManager;
            cake.Value[count] = piece;
            return;
        }
        myCakeNumber = board.howManyCake++;
        myManager = GetComponent<CakeManager>();
        myManager.Reset();
        board.cakeManagerList.Add(myManager);
        board.cakeList[myCakeNumber] = new RNBlockControl[] { piece, null, null, null };
    }

    /// <summary>
    /// A hit on one piece: it eats one life of the cake and returns the life left, or -1 when the
    /// cake has been eaten as often as one move allows.
    /// </summary>
    public int breakCakePiece(int blockNum, int x, int y, RNBlockControl[,] blocks, object extra)
    {
        myManager.isCountOver = myManager.maxCountAtOnce <= 0;
        if (myManager.isCountOver)
            return -1;
        myManager.maxCountAtOnce--;
        myManager.totalLife--;
        return myManager.totalLife;
    }
}
