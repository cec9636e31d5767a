/*
 * Sets this object's Image sprite from the entry matching the game theme, at start or whenever
 * ChangeImage is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemedImage : MonoBehaviour 
{
    public ThemedImageEntry[] entries;

    protected virtual void Start()
    {
       Utils.LevelTheme currentTheme = GameManager.Instance.currentGameTheme;
       ChangeImage(currentTheme);
    }

    public virtual void ChangeImage(Utils.LevelTheme theme)
    {
        for (int i = 0; i < entries.Length; ++i)
        {
            if (theme == entries[i].theme)
            {
                // Only the first matching entry is used. With no match or no Image, the sprite
                // stays unchanged.
                Image image = GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = entries[i].themedSprite;
                    image.SetNativeSize();
                }
                break;
            }
        }
    }
}
