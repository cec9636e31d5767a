using UnityEngine;

public partial class ArenaScrollView {
    /// <summary>
    /// A null contentInfo builds the random arena option.
    /// </summary>
    private GameObject CreateArenaScrollViewItem(ContentInfo contentInfo) {
        throw new System.NotImplementedException("Choosing a match");
    }
}
