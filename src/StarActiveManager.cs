/*
 * Redraws the level star images each time the object is enabled, and again when StarDataManager
 * finishes loading.
 */
using System.Net.Mime;
using UnityEngine;
using UnityEngine.UI;
using Zensator.DinoCoding;

public class StarActiveManager : MonoBehaviour
{
    public Image[] LevelStars;
    public Sprite[] starSprite;

    private void OnEnable()
    {
        InitStars();
    }
    public void InitStars()
    {
        for(int level=0 ; level<StarDataManager.MAX_LEVEL ; level++)
        {
            for(int i=0 ; i < 3 ; i ++)
            {
                // Images are stored three per level in a flat array, so level 2, star 1 is index
                // 7; stars below the stored count for grade index 0 and Stage-1 get starSprite[1].
                LevelStars[level * 3 + i].sprite = i < StarDataManager.Instance.StarDatas[0, DcNetDataCenter.Stage-1, level] ? starSprite[1] : starSprite[0];
            }
        }
    }
}
