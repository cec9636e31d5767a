using System.Collections.Generic;
using UnityEngine;

public partial class CarScrollView {
    /// <summary>
    /// A null contentInfo builds the random car option.
    /// </summary>
    private GameObject CreateCarScrollViewItem(bool isBlue, ContentInfo contentInfo) {
        GameManager gman = GameManager.Instance;
        string colour = isBlue ? "_blue_built" : "_red_built";
        List<Sprite> sprites = new List<Sprite>();
        bool hasButton = false;
        string name;

        // Random option: the open cars, one of which is picked, in the player's colour.
        if (contentInfo == null) {
            foreach (int id in gman.PlayerData.openCarIds) {
                sprites.Add(AssetManager.Instance.GetSprite(gman.resourceManager.carContentInfo[id].nameKey + colour));
            }
            name = LocalizationManager.Instance.GetString("random");
        } else {
            sprites.Add(AssetManager.Instance.GetSprite(contentInfo.nameKey + colour));
            name = contentInfo.LocalizedName;
            // Only locked cars that are unlocked by an achievement or a purchase get the info button.
            hasButton = !gman.PlayerData.openCarIds.Contains(contentInfo.id) &&
                (contentInfo.unlockedBy == Utils.UnlockedBy.Achievement || contentInfo.unlockedBy == Utils.UnlockedBy.IAP);
        }
        return CreateScrollViewItem(name, sprites.ToArray(), hasButton, contentInfo == null ? 0 : contentInfo.id, isBlue);
    }
}
