/*
 * UI bar whose Fill setter redraws it, either by enabling the first fill children or by scaling an
 * image's width against total.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
    public enum Type
    {
        LayoutGroup, Tiled
    }

    public Type type;

    public int total = 10;
    [SerializeField]
    int fill;

    public int Fill
    {
        get { return fill; }
        set
        {
            fill = value;
            switch (type)
            {
                case Type.LayoutGroup:
                    for (int i = 0; i < childsBgs.Length; i++)
                    {
                        childsBgs[i].SetActive(i < fill);
                    }
                    break;
                case Type.Tiled:
                    Vector2 size = originSize;
                    // With total 10, fill 3 and an original width of 200, the width becomes 60.
                    size.x = originSize.x * fill / total;
                    onTiles.rectTransform.sizeDelta = size;
                    break;
            }
        }
    }

    public GameObject[] childsBgs;

    public Image onTiles;
    Vector2 originSize;
    Rect originRect;

    void Start()
    {
        if (type == Type.Tiled)
        {
            // Must be captured before the first Fill assignment, since the Tiled width is scaled
            // from originSize.
            originSize = onTiles.rectTransform.sizeDelta;
        }
        Fill = 0;
    }

    void Update()
    {
    }
}
