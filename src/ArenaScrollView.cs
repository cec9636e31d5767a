using System.Collections.Generic;
using UnityEngine;

public partial class ArenaScrollView {
    /// <summary>
    /// A null contentInfo builds the random arena option.
    /// </summary>
    private GameObject CreateArenaScrollViewItem(ContentInfo contentInfo) {
        GameManager gman = GameManager.Instance;
        List<Sprite> sprites = new List<Sprite>();
        bool hasButton = false;
        string name;

        // Random option: the arenas of the list in turn.
        if (contentInfo == null) {
            foreach (ContentInfo info in _arenas) {
                sprites.Add(gman.resourceManager.GetLevelThumb(info.id));
            }
            name = LocalizationManager.Instance.GetString("random");
        } else {
            sprites.Add(gman.resourceManager.GetLevelThumb(contentInfo.id));
            name = contentInfo.LocalizedName;
            // Only locked arenas that are unlocked by an achievement or a purchase get the info button.
            hasButton = !gman.PlayerData.openLevelIds.Contains(contentInfo.id) &&
                (contentInfo.unlockedBy == Utils.UnlockedBy.Achievement || contentInfo.unlockedBy == Utils.UnlockedBy.IAP);
        }
        return CreateScrollViewItem(name, sprites.ToArray(), hasButton, contentInfo == null ? 0 : contentInfo.id);
    }
}
