using UnityEngine;

public partial class CarScrollView {
    /// <summary>
    /// A null contentInfo builds the random car option.
    /// </summary>
    private GameObject CreateCarScrollViewItem(bool isBlue, ContentInfo contentInfo) {
        throw new System.NotImplementedException("Choosing a match");
    }
}
