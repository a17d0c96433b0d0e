using UnityEngine;
using Holoville.HOTween;
using PriveLio.Diagnostics;

/// <summary>
/// Jar piece that collects one candy per color; life is how many distinct colors are still needed,
/// and the jar closes when it reaches zero.
/// </summary>
public class RNCandyJarRoot : MonoBehaviour {

    public tk2dSprite[] candies;
    // Candy Jar 가 끝난 후에 show 할 block 이미지
    public tk2dSprite blockImageFromBC;
    
    private int life;
    private bool[] isCollect = new bool[6];

    public void Init(int _life) {
        // Only 5 or 6 is supported; with 5, slot 1 is pre-filled so exactly five colors remain.
        Debugger.Assert(_life == 5 || _life == 6, "CandyJar's Life is Must 5 or 6, Plz Check CandyJar's Life");
        gameObject.SetActive(true);
        blockImageFromBC.gameObject.SetActive(false);

        for (int i = 0; i < 6; i++) {
            isCollect[i] = false;
        }

        // Candy slots map to BLOCK_COLOR values starting at 1, so candies[0] is color 1; the
        // sprite suffix is the first letter of the lower-cased color name.
        int color = 1;
        foreach (var _candy in candies) {
            string _name = ((RNBlockControl.BLOCK_COLOR)color).ToString().ToLower();
            _candy.spriteName = "block_candyjar_blank_" + _name[0];
            color++;
        }

        this.life = _life;

        // 6개로 했을 때, 1개의 blank 만 visible 안되게 remove.
        if (life == 5) {
            // Marking slot 1 collected means a later CollectColor for that color returns false and
            // does not spend life.
            candies[1].gameObject.SetActive(false);
            isCollect[1] = true;
        }
        else {
            candies[1].gameObject.SetActive(true);
        }
    }

    // Return true if BC removed. else return false
    public bool CollectColor(int colorType) {
        // BC : 1 ~ 6;
        // CJ : 0 ~ 5;
        int index = colorType - 1;

        // 해당 색 한 번이라도 넣은 상태라면..
        if (isCollect[index]) {
            // CandyJarManager 로 하여금 Add 처리 중단.
            return false;
        }
        else {
            // A repeat of the same color returns false before life drops, so life only counts
            // distinct colors.
            isCollect[index] = true;
            life--;
            string _name = ((RNBlockControl.BLOCK_COLOR)colorType).ToString().ToLower();
            candies[index].spriteName = "block_candyjar_core_" + _name[0];
            // Check to finish Collect
            if (life <= 0) {
                // All collect!
                gameObject.SetActive(false);
                // The jar hides itself and shows the block image in its place once every remaining
                // color is in.
                blockImageFromBC.gameObject.SetActive(true);
            }
        }
        return true;
    }
}
